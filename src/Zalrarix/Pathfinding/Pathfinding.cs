/*
 * Finds a shortest route on a rectangular grid using A*. Init builds nodes[row][column], callers
 * block cells through bWalkable, and CalculatePath fills path from start to goal inclusive, or
 * leaves it empty when there is no route. Straight steps cost 10 and diagonal steps 14, and the
 * estimate to the goal is the cost of the diagonal and then straight steps to it on an open grid,
 * which never exceeds the true cost. Nodes keep their search state (parent, G, H, F) between
 * calls, and path holds the grid's own Node objects, so it is valid only until the next search.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zalrarix.Pathfinding
{
	public class Node
	{
		public int row = 0;
		public int column = 0;
		
		public bool bWalkable = true;
		
		public Node parent = null;
		
		//g = distance from parent
		//h = line of sight
		//f = g + h
		public int G = 0;
		public int H = 0;
		public int F = 0;
		
		/// <summary>
		/// Sets p as the node this one is reached from and recomputes the costs. From a p with G 20
		/// to a diagonal cell at row 3, column 1, with the goal at row 5, column 4: G = 20 + 14 =
		/// 34, H = 2 * 14 + 1 * 10 = 38, F = 72.
		/// </summary>
		public void Update(Node p, bool bDiagonal, int endRow, int endColumn)
		{
			parent = p;
			G = CalculateG(p, bDiagonal);
			int rows = Mathf.Abs(endRow - row), columns = Mathf.Abs(endColumn - column);
			H = (rows + columns) * 10 - System.Math.Min(rows, columns) * 6;
			F = G + H;
		}
		
		/// <summary>
		/// Cost of reaching this node through p: p's G plus 10, or plus 14 when diagonal; a null p
		/// starts from 0.
		/// </summary>
		public int CalculateG(Node p, bool bDiagonal)
		{
			int iNewG = 0;
			if (p != null)
			{
				iNewG = p.G;
			}
			iNewG += 10;
			if (bDiagonal)
			{
				iNewG += 4;
			}
			return iNewG;
		}
	}

	public class Pathfinder
	{
		/// <summary>
		/// Every row has the same length, and CalculatePath relies on this by reading the column
		/// count from row 0.
		/// </summary>
		public Node[][] nodes = null;

		public List<Node> path = new List<Node>();
		
		public bool bCalculateDiagonal = true;
		/// <summary>
		/// 0 allows a diagonal only if both cells it cuts past are walkable, 1 if at least one is,
		/// and 2 or any other value always allows it.
		/// </summary>
		public int diagonalCornerClipping = 0;

		/// <summary>
		/// When set, every search ends with a full garbage collection.
		/// </summary>
		public bool bGarbageCollect = true;

		//bottom left 0,0
		public void Init(int columnsTotal, int rowsTotal)
		{
			//base array
			nodes = new Node[rowsTotal][];
			
			for (int i=0;i<nodes.Length;i++)
			{
				//row
				Node[] currentRow = new Node[columnsTotal];
				
				for (int j=0;j<currentRow.Length;j++)
				{
					Node node = new Node();
					node.bWalkable = true;
					node.row = i;
					node.column = j;
					
					currentRow[j] = node;
				}
				nodes[i] = currentRow;
			}
		}

		/// <summary>
		/// Arguments take column before row. Returns with an empty path when the grid is not built,
		/// start equals goal, either point is off the grid, or either point is blocked.
		/// </summary>
		public void CalculatePath(int column1, int row1, int column2, int row2)
		{
			//clear last time path
			path.Clear();

			if (nodes == null)
			{
				return;
			}
			
			if (row1 == row2)
			{
				if (column1 == column2)
				{
					//we don't need any work done
					return;
				}
			}
			
			//if this start point is outside the list
			if (row1 < 0 || row1 > (nodes.Length-1))
			{
				return;
			}
			if (column1 < 0 || column1 > (nodes[0].Length-1))
			{
				return;
			}

			//if end point outside of list
			if (row2 < 0 || row2 > (nodes.Length-1))
			{
				return;
			}
			if (column2 < 0 || column2 > (nodes[0].Length-1))
			{
				return;
			}
			
			//if start point unwalkable
			if (nodes[row1][column1].bWalkable == false)
			{
				return;
			}
			
			//if end point unwalkable
			if (nodes[row2][column2].bWalkable == false)
			{
				return;
			}

			bool bCalculateSuccess = false;
			Node currentNode = null;
			
			List<Node> openList = new List<Node>();
			List<Node> closedList = new List<Node>();

			//add starting node to open list
			openList.Add(nodes[row1][column1]);
			
			while(true)
			{
				currentNode = null;
				int lowestIndex = -1;
				
				//get lowest F in open list
				for (int i=0;i<openList.Count;i++)
				{
					// Linear scan for the lowest F; on a tie the earliest-added node wins.
					if (lowestIndex < 0 || openList[i].F < openList[lowestIndex].F)
					{
						lowestIndex = i;
					}
				}

				// An empty open list means every reachable node was expanded without meeting the
				// goal.
				if (lowestIndex < 0)
				{
					//we are finished, no path avail
					break;
				}

				currentNode = openList[lowestIndex];

				//add current node to closed list
				closedList.Add(currentNode);

				//remove node from open list
				openList.RemoveAt(lowestIndex);

				//if node is finish path
				if (currentNode.row == row2)
				{
					if (currentNode.column == column2)
					{
						bCalculateSuccess = true;
						break;
					}
				}

				// Visits the eight surrounding cells, with row offset i and column offset j each
				// in -1..1.
				for (int i=-1;i<2;i++)
				{
					int row = i + currentNode.row;
					
					if (row < 0 || row >= nodes.Length)
					{
						continue;
					}
					
					for (int j=-1;j<2;j++)
					{
						//skip itself
						if (i == 0)
						{
							if (j == 0)
							{
								continue;
							}
						}
						
						int column = j + currentNode.column;
						if (column < 0 || column >= nodes[0].Length)
						{
							continue;
						}
						
						if (bCalculateDiagonal == false)
						{
							if (i != 0 && j != 0)
							{
								continue;
							}
						}
						
						bool bDiagonal = (i != 0 && j != 0);
						
						//get node from neighbour
						Node neighbourNode = nodes[row][column];
						
						//if not walkable don't add to open list
						if (!neighbourNode.bWalkable)
						{
							continue;
						}
						
						if (bDiagonal)
						{
							if (diagonalCornerClipping == 2)
							{
							}
							else if (diagonalCornerClipping == 1)
							{
								if (nodes[row][currentNode.column].bWalkable || nodes[currentNode.row][column].bWalkable)
								{
								}
								else
								{
									continue;
								}
							}
							else if (diagonalCornerClipping == 0)
							{
								if (nodes[row][currentNode.column].bWalkable)
								{
								}
								else
								{
									continue;
								}
								
								if (nodes[currentNode.row][column].bWalkable)
								{
								}
								else
								{
									continue;
								}
							}
						}

						//if node is in closed list exit current loop
						bool bInClosedList = false;
						// Closed nodes already have their final cost, so they are skipped.
						for (int k=0;k<closedList.Count;k++)
						{
							if (closedList[k].row == neighbourNode.row)
							{
								if (closedList[k].column == neighbourNode.column)
								{
									bInClosedList = true;
									break;
								}
							}
						}
						
						if (bInClosedList)
						{
							continue;
						}

						bool bAddNode = false;
						bool bFoundInOpenList = false;

						for (int k=0;k<openList.Count;k++)
						{
							//if node is in open list
							if (openList[k].row == neighbourNode.row)
							{
								if (openList[k].column == neighbourNode.column)
								{
									bFoundInOpenList = true;

									//check G cost
									//if calculating node's G cost from current is lower then update
									if (neighbourNode.CalculateG(currentNode, bDiagonal) >= neighbourNode.G)
									{
										break;
									}
									
									//update node
									bAddNode = true;
									break;
								}
							}
						}

						// A newly seen node is always given the current node as its parent.
						if (bFoundInOpenList == false)
						{
							openList.Add(neighbourNode);
							bAddNode = true;
						}

						if (bAddNode)
						{
							neighbourNode.Update(currentNode, bDiagonal, row2, column2);
						}
					}
				}
			}
			
			if (bCalculateSuccess)
			{
				// The goal was the last node added to the closed list before the loop broke, so
				// the walk back through parents starts there and stops at the start cell.
				currentNode = closedList[closedList.Count-1];
				while(true)
				{
					path.Insert(0, currentNode);
					if (currentNode.row == row1)
					{
						if (currentNode.column == column1)
						{
							break;
						}
					}
					
					currentNode = currentNode.parent;
				}
			}

			openList.Clear();
			openList = null;

			closedList.Clear();
			closedList = null;

			if (bGarbageCollect)
			{
				System.GC.Collect();
			}

		}
	}

}
