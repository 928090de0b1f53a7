/*
 * Scrolls a set of child objects along one axis, page by page or freely, by keeping each child's
 * coordinate on a ScrollpaneChild and moving those coordinates. Each Update calls Drag, which
 * follows the pointer whose id was adopted through OnPointerTargetDown and turns its per-frame
 * movement into a scroll velocity. On release, Drag either steps one page for a quick swipe or
 * picks the child nearest the origin. Animate then moves only the anchor child, childIndex, and
 * Render places every other child at whole pageSize steps from it, wrapping when loop is set.
 * Parent and child panes share one pointer id, and whichever unlocks first cancels the others.
 * Every layout change is reported through OnAnimate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalrarix.UI {

public class Scrollpane : MonoBehaviour
{
	public delegate void OnAnimateDelegate(Scrollpane value);
	/// <summary>
	/// Invoked by OnPositionChange after each layout change in Render, LoopAndAlign, SetChildIndex
	/// and SetSmoothPercent; cleared in OnDestroy.
	/// </summary>
	public OnAnimateDelegate OnAnimate;
	
	public enum Axis
	{
		Horizontal,
		Vertical
	}
	
	// data
	[HideInInspector]public bool loop = true;
	/// <summary>
	/// The anchor child: Animate moves only this child, and Render and LoopAndAlign position all
	/// others relative to its coordinate.
	/// </summary>
	private int childIndex = 0;
	private ScrollpaneChild[] children = new ScrollpaneChild[0];
	private bool animating = false;
	/// <summary>
	/// Stays true until the pointer passes the deadzone in Drag; while it is true, Animate discards
	/// the drag delta so the content does not move.
	/// </summary>
	private bool isDragLocked = true;
	/// <summary>
	/// Spacing between neighbouring children along the axis, in the same units as the children's x
	/// and y.
	/// </summary>
	[HideInInspector]public float pageSize = 0;
	private Vector2 pointerPosition = Vector2.zero;
	private Vector2 pointerPositionPrevious = Vector2.zero;
	private Vector2 pointerPositionStart = Vector2.zero;
	private Axis axis;
	private bool dragging = false;
	private Vector2 scrollVelocity = Vector2.zero;
	/// <summary>
	/// Holds per-frame drag deltas in canvas units. scrollVelocitiesIndex counts the filled slots
	/// up to 3, and once the buffer is full older samples are shifted left.
	/// </summary>
	private float[] scrollVelocities = new float[3]; // store up to last 3 velocities
	private int scrollVelocitiesIndex = 0;
	private float dragTime; // how long the finger has been dragging, capped at 10
	private int dragStartChildIndex; // index of the closest scrollpane child to the start position
	[HideInInspector]public bool smooth = false;
	/// <summary>
	/// Set by ChangePageInDirection. In smooth mode it makes the release branch of Animate pull the
	/// anchor to its target instead of gliding freely.
	/// </summary>
	private bool smoothAttract = false;
	/// <summary>
	/// Extent of free scrolling in smooth mode: children[0] may range from 0 down to -smoothLength.
	/// </summary>
	[HideInInspector]public float smoothLength = 0;
	/// <summary>
	/// Set by Init only when the given length is above 0.0001, and by SetLength and
	/// SetLengthAndWindowSize. In non-looping smooth mode it also forces GetValidatedIndex to
	/// return 0.
	/// </summary>
	private bool useSmoothLength = false;
	/// <summary>
	/// Number of pages visible at once; SetPagesInView keeps it at 1 or more.
	/// </summary>
	private int pagesInView = 1;
	private Scrollpane parentScrollpane = null;
	private Scrollpane[] childScrollpanes = null;
	private Button[] pointerTargets = new Button[0];
	/// <summary>
	/// Used with dragUnlockCallbackTarget: OnDragUnlocked sends this message when both are set.
	/// </summary>
	private string dragUnlockCallbackFunction = "";
	private GameObject dragUnlockCallbackTarget = null;
	/// <summary>
	/// -2 means no pointer is held, since HasPointer tests for values above -2.
	/// </summary>
	private int pointerId = -2;
	[HideInInspector]public bool bPerpendicularAxisInput; // whether or not the scrollpane should interpret perpendicular movements from pointer input as intended for this axis
	[HideInInspector]public bool bInvertVelocityY = true;
	[HideInInspector]public bool bReverseAxisInput; // whether or not the scrollpane should invert input on its axis
	private bool bEnableDrag = true;
	[HideInInspector]public float deadzoneScale = 1.0f;
	[HideInInspector]public float quickSwipeTimeScale = 1.0f;
	/// <summary>
	/// Scales both the screen-to-canvas factor and the unlock distance in Drag.
	/// </summary>
	public float orthographicScale = 1.0f;
	
	// methods
	public void Init(Axis _axis, float _pageSize, Transform[] _children, bool _loop, bool _smooth, float _smoothLength, Camera _cam)
	{
		// Each given transform receives a new ScrollpaneChild through AddComponent, so calling
		// Init twice on the same transforms adds a second component to each. A _smoothLength of
		// 0.0001 or less leaves smoothLength and useSmoothLength at their previous values. The
		// closing Render lays out every child from the anchor.
		axis = _axis;
		pageSize = _pageSize;
		
		children = new ScrollpaneChild[_children.Length];
		for(int i=0; i<children.Length; i++)
		{
			children[i] = _children[i].gameObject.AddComponent<ScrollpaneChild>();
		}

		loop = _loop;
		smooth = _smooth;
		
		if(_smoothLength > 0.0001f)
		{
			smoothLength = _smoothLength;
			useSmoothLength = true;
		}
		
		Render();
	}
	
	public void Update()
	{
		// Dropping the pointer while drag is disabled makes the next Drag call end the drag in
		// this same frame.
		if(HasPointer() && bEnableDrag == false && Input.ArePointersEnabled() == true)
		{
			SetPointerId(-2);
		}
		
		Drag();
	}

	public void OnEnable()
	{	
	}

	public void OnDisable()
	{	
	}

	public void OnDestroy()
	{
		OnAnimate = null;
	}
	
	/// <summary>
	/// Runs each frame. It starts or ends a drag from the pointer state, accumulates velocity while
	/// dragging, resolves a fling or quick swipe on the first frame after an unlocked drag ends,
	/// and then calls Animate.
	/// </summary>
	public void Drag()
	{
		Pointer _pointer = null;
		
		if(HasPointer() == true)
		{
			_pointer = Input.GetPointerByFingerId(pointerId);
		}
		
		if(_pointer != null)
		{
			// A fresh Down state restarts tracking even during a drag, resetting the start point,
			// the deadzone lock and the velocity buffer.
			if(dragging == false || _pointer.state == Pointer.State.Down)
			{
				dragging = true;
				pointerPosition.x = _pointer.position.x;
				pointerPosition.y = _pointer.position.y;
				pointerPositionStart.x = pointerPosition.x;
				pointerPositionStart.y = pointerPosition.y;
				dragTime = 0;
				smoothAttract = false;
				
				isDragLocked = true;
				scrollVelocitiesIndex = 0;
				
				// Kept so that the release code can tell whether the drag has already crossed to
				// another page.
				dragStartChildIndex = GetIndexOfClosestToStartPosition();
			}
		}
		else if(dragging == true)
		{
			// Once the pointer is gone the drag ends, and panes in the hierarchy that hold no
			// pointer are told to animate so they can settle.
			OnDragEnd();
			
			if(parentScrollpane && !parentScrollpane.HasPointer())
			{
				parentScrollpane.SetAnimating(true);
			}
			if(childScrollpanes != null)
			{
				for(int a=0; a<childScrollpanes.Length; a++)
				{
					Scrollpane _childScrollpane = childScrollpanes[a];
					if(_childScrollpane != null && _childScrollpane.HasPointer() == false)
					{
						_childScrollpane.SetAnimating(true);
					}
				}
			}
		}
		
		int quickSwipeDirection;
		
		if(dragging == true)
		{
			quickSwipeDirection = 0;
			
			pointerPositionPrevious.x = pointerPosition.x;
			pointerPositionPrevious.y = pointerPosition.y;
			
			// _pointer is not null here, because a missing pointer ends the drag in the block
			// above.
			pointerPosition = _pointer.position;
			
			if(dragTime < 10)
			{
				dragTime += Time.unscaledDeltaTime;
			}

			// length is half the shorter screen side in pixels and canvasLength is half the
			// shorter side of Screen.defaultSize. Their ratio converts pixel motion into canvas
			// units: a 1080x1920 screen with a 720x1280 default size gives 360/540 ≈ 0.667, before
			// orthographicScale is applied.
			float length = 0;
			if(UnityEngine.Screen.width >= UnityEngine.Screen.height)
			{
				length = UnityEngine.Screen.height/2.0f;
			}
			else
			{
				length = UnityEngine.Screen.width/2.0f;
			}

			float canvasLength = 0;
			if(Screen.defaultSize.x >= Screen.defaultSize.y)
			{
				canvasLength = Screen.defaultSize.y/2.0f;
			}
			else
			{
				canvasLength = Screen.defaultSize.x/2.0f;
			}
			
			float overScreenToCanvasScale = canvasLength/length;
			overScreenToCanvasScale *= orthographicScale;
			
			if(isDragLocked == true)
			{
				// The unlock distance is measured from the drag start along the input axis, or
				// across it when bPerpendicularAxisInput is set.
				float unlockDist = 0;
				
				if(axis == Axis.Horizontal)
				{
					if(bPerpendicularAxisInput == true)
					{
						unlockDist = Mathf.Abs(pointerPosition.y - pointerPositionStart.y);
					}
					else
					{
						unlockDist = Mathf.Abs(pointerPosition.x - pointerPositionStart.x);
					}
				}
				if(axis == Axis.Vertical)
				{
					if(bPerpendicularAxisInput == true)
					{
						unlockDist = Mathf.Abs(pointerPosition.x - pointerPositionStart.x);
					}
					else
					{
						unlockDist = Mathf.Abs(pointerPosition.y - pointerPositionStart.y);
					}
				}
				
				unlockDist *= orthographicScale;
				
				// With length 540 and deadzoneScale 1, the deadzone is 540/45 = 12 pixels. Only
				// unlockDist is multiplied by orthographicScale, not the deadzone.
				float deadzonePixels = (1.0f/45.0f) * deadzoneScale * length;
				
				if(unlockDist >= deadzonePixels)
				{
					isDragLocked = false;
					OnDragUnlocked();
				}
			}
			
			float velocityMult = overScreenToCanvasScale;
			// Samples fill slots 0, 1 and 2 while the count rises to 3. On a fourth sample the
			// count stays at 3, slots 1 and 2 shift into 0 and 1, and the new sample goes into
			// slot 2.
			int _scrollVelocitiesIndex = scrollVelocitiesIndex;
			scrollVelocitiesIndex++;
			if(scrollVelocitiesIndex > scrollVelocities.Length)
			{
				scrollVelocitiesIndex = scrollVelocities.Length;
				_scrollVelocitiesIndex = scrollVelocities.Length-1;
				for(int a=0; a<_scrollVelocitiesIndex; a++)
				{
					scrollVelocities[a] = scrollVelocities[a+1];
				}
			}
			
			// The per-frame pointer delta in pixels, sign-flipped by bReverseAxisInput and scaled
			// to canvas units; it is used directly as this frame's drag delta in Animate.
			scrollVelocity.x = 0;
			scrollVelocity.y = 0;
			if(axis == Axis.Horizontal)
			{
				if(bPerpendicularAxisInput == true)
				{
					scrollVelocity.x = pointerPosition.y - pointerPositionPrevious.y;
				}
				else
				{
					scrollVelocity.x = pointerPosition.x - pointerPositionPrevious.x;
				}

				if(bReverseAxisInput == true)
				{
					scrollVelocity.x *= -1;
				}
				
				scrollVelocity.x *= velocityMult;
				
				scrollVelocities[_scrollVelocitiesIndex] = scrollVelocity.x;
			}
			if(axis == Axis.Vertical)
			{
				if(bPerpendicularAxisInput == true)
				{
					scrollVelocity.y = pointerPosition.x - pointerPositionPrevious.x;
				}
				else
				{
					scrollVelocity.y = pointerPosition.y - pointerPositionPrevious.y;
				}

				if(bReverseAxisInput == true)
				{
					scrollVelocity.y *= -1;
				}
				
				scrollVelocity.y *= velocityMult;
				
				scrollVelocities[_scrollVelocitiesIndex] = scrollVelocity.y;
			}
			
			// Keeps Animate applying the delta while the finger moves.
			animating = true;
		}
		else if(isDragLocked == false)
		{
			// detect quick swipes
			quickSwipeDirection = 0;
			
			float _scrollVelocity = 0;
			// Averages the buffered samples, at most the last three frames, to smooth out jitter
			// in the release velocity.
			int scrollVelocityCount = scrollVelocitiesIndex;
			if(scrollVelocityCount < 0)
			{
				scrollVelocityCount = 0;
			}
			for(int a=scrollVelocityCount-1; a>=0; a--)
			{
				_scrollVelocity += scrollVelocities[a];
			}
			if(scrollVelocityCount > 0)
			{
				_scrollVelocity /= scrollVelocityCount;
			}

			// Quick swipes apply only in paged mode, and only when the nearest child is still the
			// one at the drag start, meaning the drag has not already crossed a page.
			if(!smooth)
			{
				if(GetIndexOfClosestToStartPosition() == dragStartChildIndex)
				{
					float lowerScreenLength = 0;
					if(Screen.defaultSize.x < Screen.defaultSize.y)
					{
						lowerScreenLength = Screen.defaultSize.x/2.0f;
					}
					else
					{
						lowerScreenLength = Screen.defaultSize.y/2.0f;
					}
					
					// With a 720-wide default size the shorter half-side is 360, so the threshold
					// is 360 × 0.002 = 0.72 canvas units per frame at quickSwipeTimeScale 1.
					// Movement toward lower coordinates steps forward, and the vertical axis flips
					// this.
					float requiredVelocity = lowerScreenLength * 0.002f * quickSwipeTimeScale;
					
					if(_scrollVelocity < -requiredVelocity)
					{
						quickSwipeDirection = 1;
					}
					else if(_scrollVelocity > requiredVelocity)
					{
						quickSwipeDirection = -1;
					}
					
					if(axis == Axis.Vertical)
					{
						quickSwipeDirection *= -1;
					}
				}
				
				// Without looping, a swipe back from index 0 or forward from the last full page is
				// dropped.
				if(loop == false && Mathf.Abs(quickSwipeDirection) > 0.5f)
				{
					if((quickSwipeDirection < 0 && childIndex == 0) || (quickSwipeDirection > 0 && childIndex == (children.Length-pagesInView)))
					{
						quickSwipeDirection = 0;
					}
				}
			}
			
			// Converts the per-frame velocity to per-second, which the release branch of Animate
			// multiplies by deltaTime. For example, 0.5 per frame at a target of 60 fps becomes 30
			// per second.
			_scrollVelocity *= (Application.targetFrameRate > 0 ? Application.targetFrameRate : 1.0f/Time.unscaledDeltaTime);
			
			if(Mathf.Abs(quickSwipeDirection) > 0.5f)
			{
				// Restores the start index so that the step is one page from where the drag began.
				// The zeroed velocity leaves the snap animation to the attraction in Animate.
				childIndex = dragStartChildIndex;
				ChangePageInDirection(quickSwipeDirection);
				
				_scrollVelocity = 0;
			}
			else
			{
				// Without a swipe, the nearest child becomes the anchor and the fling velocity is
				// kept so that it can glide.
				childIndex = GetIndexOfClosestToStartPosition();
			}

			if(axis == Axis.Horizontal)
			{
				scrollVelocity.x = _scrollVelocity;
			}
			if(axis == Axis.Vertical)
			{
				scrollVelocity.y = _scrollVelocity;
			}
			
			// Relocks and clears the buffer, so this release code runs only once per drag.
			isDragLocked = true;
			scrollVelocitiesIndex = 0;
		}
		
		Animate();
	}
	
	private void Animate()
	{
		// With no children there is nothing to index, so the method returns before reading
		// children[childIndex].
		if(children.Length == 0)
		{
			animating = false;
		}
		if(animating == false)
		{
			return;
		}
		
		float deltaTime = Time.unscaledDeltaTime;
		
		// The anchor's current coordinate: the drag branch adds to it, and the release branch
		// compares it with the attraction target.
		Vector2 offset = new Vector2(children[childIndex].x, children[childIndex].y);
		Vector2 deltaOffset = Vector2.zero;
		
		if(dragging == true)
		{
			float mult = 1.0f;
			float decelerationMult = 0.25f;
			
			if(axis == Axis.Horizontal)
			{
				deltaOffset.x = scrollVelocity.x;
				
				if(loop == false)
				{
					// Rubber-band edges are used when a page size is known and the range is either
					// paged or given by smoothLength. Otherwise a fixed 0.25 factor damps movement
					// past the ends.
					if(pageSize > 0 && (smooth == false || useSmoothLength == true))
					{
						// offsetTemp is where the first child would land. The allowed range is 0
						// down to -smoothLength in smooth mode, or down to -offsetMax, that is
						// -pageSize × (children.Length - pagesInView), in paged mode. Adding the
						// bound leaves only the overshoot.
						float offsetTemp = children[0].x + deltaOffset.x;
						
						bool changed = false;
						
						if(smooth == true)
						{
							if(deltaOffset.x < 0)
							{
								if(offsetTemp < (-smoothLength))
								{
									offsetTemp += smoothLength;
									
									changed = true;
								}
							}
							else if(deltaOffset.x > 0)
							{
								if(offsetTemp > 0)
								{
									changed = true;
								}
							}
						}
						else
						{
							float offsetMax = pageSize*children.Length - pageSize*pagesInView;
							
							if(deltaOffset.x < 0)
							{
								if(offsetTemp < (-offsetMax))
								{
									offsetTemp += offsetMax;
									
									changed = true;
								}
							}
							else if(deltaOffset.x > 0)
							{
								if(offsetTemp > 0)
								{
									changed = true;
								}
							}
						}
						
						if(changed == true)
						{
							// Damping falls off with the overshoot: with pageSize 100 and an
							// overshoot of 30, mult = (1 - 0.3) × 0.5 = 0.35. At an overshoot of a
							// full page or more, mult is 0 and the drag stops advancing.
							mult = 1.0f - Mathf.Clamp(Mathf.Abs(offsetTemp)/pageSize, 0.0f, 1.0f);
							mult *= 0.5f;
						}
					}
					else
					{
						if(deltaOffset.x > 0 && (children[0].x + deltaOffset.x) > 0)
						{
							mult = decelerationMult;
						}
						
						if(smooth == true && useSmoothLength == true)
						{
							if(deltaOffset.x < 0 && (children[0].x + deltaOffset.x) < -smoothLength)
							{
								mult = decelerationMult;
							}
						}
						else if(deltaOffset.x < 0 && (children[children.Length - pagesInView].x + deltaOffset.x + pageSize) < pageSize)
						{
							mult = decelerationMult;
						}
					}
					
					deltaOffset.x *= mult;
				}
				
				offset.x += deltaOffset.x;
			}
			if(axis == Axis.Vertical)
			{
				// Same edge handling as the horizontal case, except that the delta is negated
				// first when bInvertVelocityY is set.
				deltaOffset.y = scrollVelocity.y;
				if(bInvertVelocityY == true)
				{
					deltaOffset.y *= -1;
				}
				
				if(loop == false)
				{
					if(pageSize > 0 && (smooth == false || useSmoothLength == true))
					{
						float offsetTemp = children[0].y + deltaOffset.y;
						
						bool changed = false;
						
						if(smooth == true)
						{
							if(deltaOffset.y < 0)
							{
								if(offsetTemp < (-smoothLength))
								{
									offsetTemp += smoothLength;
									
									changed = true;
								}
							}
							else if(deltaOffset.y > 0)
							{
								if(offsetTemp > 0)
								{
									changed = true;
								}
							}
						}
						else
						{
							float offsetMax = pageSize*children.Length - pageSize*pagesInView;
							
							if(deltaOffset.y < 0)
							{
								if(offsetTemp < (-offsetMax))
								{
									offsetTemp += offsetMax;
									
									changed = true;
								}
							}
							else if(deltaOffset.y > 0)
							{
								if(offsetTemp > 0)
								{
									changed = true;
								}
							}
						}
						
						if(changed == true)
						{
							mult = 1 - Mathf.Clamp(Mathf.Abs(offsetTemp)/pageSize, 0.0f, 1.0f);
							mult *= 0.5f;
						}							
					}
					else
					{
						if(deltaOffset.y > 0 && (children[0].y + deltaOffset.y) > 0)
						{
							mult = decelerationMult;
						}
						
						if(smooth == true && useSmoothLength == true)
						{
							if(deltaOffset.y < 0 && (children[0].y + deltaOffset.y) < -smoothLength)
							{
								mult = decelerationMult;
							}
						}
						else if(deltaOffset.y < 0 && (children[children.Length-pagesInView].y + deltaOffset.y + pageSize) < pageSize)
						{
							mult = decelerationMult;
						}
					}
					
					deltaOffset.y *= mult;
				}
				
				offset.y += deltaOffset.y;
			}
			
			// While still inside the deadzone, the computed delta is thrown away so that small
			// finger jitter does not move the content.
			if(isDragLocked == true)
			{
				deltaOffset.x = 0;
				deltaOffset.y = 0;
			}
		}
		else
		{
			// After release, scrollVelocity is per second, so scaling it by deltaTime gives this
			// frame's glide.
			deltaOffset.x = scrollVelocity.x * deltaTime;
			deltaOffset.y = scrollVelocity.y * deltaTime;
			if(bInvertVelocityY == true)
			{
				deltaOffset.y *= -1;
			}
			
			// smoothAttracts chooses between a free glide with slow decay (3) and a pull toward
			// attractPosition with fast decay (12). The target defaults to the origin.
			bool smoothAttracts = false;
			Vector2 attractPosition = Vector2.zero;
			float smoothAttractLerpMult = 3;
			
			// A smooth pane without a pending page step only attracts when overshooting an end:
			// past 0, past -smoothLength (target -smoothLength) or, without smoothLength, the last
			// page past the origin. Paged panes and pending page steps always attract the anchor
			// to 0.
			if(smooth == true && smoothAttract == false)
			{
				if(loop == false)
				{
					if(axis == Axis.Horizontal)
					{
						smoothAttracts = (children[0].x + deltaOffset.x > 0);
						
						if(smoothAttracts == false)
						{
							if(useSmoothLength == true)
							{
								smoothAttracts = (children[0].x + deltaOffset.x < (-smoothLength));
								if(smoothAttracts == true)
								{
									attractPosition.x = -smoothLength;
								}
							}
							else
							{
								smoothAttracts = (children[children.Length-pagesInView].x + deltaOffset.x + pageSize < pageSize);
							}
						}
					}
					if(axis == Axis.Vertical)
					{
						smoothAttracts = (children[0].y + deltaOffset.y > 0);
						
						if(smoothAttracts == false)
						{
							if(useSmoothLength == true)
							{
								smoothAttracts = (children[0].y + deltaOffset.y < (-smoothLength));
								if(smoothAttracts == true)
								{
									attractPosition.y = -smoothLength;
								}
							}
							else
							{
								smoothAttracts = (children[children.Length-pagesInView].y + deltaOffset.y + pageSize < pageSize);
							}
						}
					}
				}
			}
			else
			{
				smoothAttracts = true;
			}
			
			if(smoothAttracts == true)
			{
				smoothAttractLerpMult = 12;
			}
			
			// At 60 fps with a factor of 3 the velocity loses about 5% per frame; with 12 it loses
			// about 20%.
			scrollVelocity = Vector2.Lerp(scrollVelocity, Vector2.zero, deltaTime * smoothAttractLerpMult);
			bool stillMoving = (scrollVelocity.magnitude >= 1);
			
			if(smoothAttracts == true)
			{
				// Once the pane has stopped and is within 1 unit, the final delta lands exactly on
				// the target so the animation can end.
				if(stillMoving == false && Vector2.Distance(offset, attractPosition) < 1)
				{
					smoothAttracts = false;
					deltaOffset.x = attractPosition.x - offset.x;
					deltaOffset.y = attractPosition.y - offset.y;
				}
				else
				{
					Vector2 previousOffset = new Vector2(offset.x, offset.y);
					// Otherwise the anchor eases 10 × deltaTime of the remaining distance toward
					// the target, and that step is added to the glide delta.
					offset = Vector2.Lerp(offset, attractPosition, deltaTime * 10);
					deltaOffset.x += offset.x - previousOffset.x;
					deltaOffset.y += offset.y - previousOffset.y;
				}
			}
			
			// Clearing smoothAttract here lets the next release in smooth mode glide freely again.
			if(stillMoving == false && smoothAttracts == false)
			{
				animating = false;
				smoothAttract = false;
				scrollVelocity = Vector2.zero;
			}
		}
		
		if(axis == Axis.Horizontal)
		{
			// Only the anchor moves; Render then shifts every other child to follow it.
			children[childIndex].x += deltaOffset.x;
		}
		if(axis == Axis.Vertical)
		{
			children[childIndex].y += deltaOffset.y;
		}
		
		Render();
		
		if(dragging == true)
		{
			// The anchor can switch during a drag to whichever child is now nearest the origin, so
			// later deltas are applied to that child.
			childIndex = GetIndexOfClosestToStartPosition();
		}
	}
	
	/// <summary>
	/// Places each non-anchor child at the anchor's coordinate plus a whole number of pages.
	/// </summary>
	private void Render()
	{
		for(int a=0; a<children.Length; a++)
		{
			if(a != childIndex)
			{
				float offset = 0;
				
				// For looping, indexShift counts forward steps from the anchor to child a and
				// indexShiftRev counts backward steps. The backward side wins when it is no
				// farther than the forward count less the extra visible pages. With 5 children,
				// anchor 1 and pagesInView 1, child 4 gets -2 and child 3 gets +2.
				if(loop == true)
				{
					
					int _a = childIndex;
					
					int indexShift = 0;
					
					int indexShiftRev = 0;
					
					while(_a != a)
					{
						_a ++;
						if(_a > (children.Length-1))
						{
							_a = 0;
						}
						indexShift ++;
					}
					
					_a = childIndex;
					
					while(_a != a)
					{
						_a --;
						if(_a < 0)
						{
							_a = children.Length-1;
						}
						indexShiftRev --;
					}

					offset = indexShift;
					
					if(Mathf.Abs(indexShiftRev) <= Mathf.Abs(indexShift - (pagesInView-1)))
					{
						offset = indexShiftRev;
					}
				}
				else
				{
					// Without looping, children keep array order, so child a sits (a - childIndex)
					// pages from the anchor.
					offset = a - childIndex;
				}
				
				offset *= pageSize;
				
				if(axis == Axis.Horizontal)
				{
					children[a].x = children[childIndex].x + offset;
				}
				else
				{
					children[a].y = children[childIndex].y + offset;
				}
			}
		}
		
		// fix for degenerate loop scrolling case in which items with packed with large pagesize accumulate toward childIndex
		if(loop == true && dragging == true && pageSize >= 1 && children.Length > 1)
		{
			// Checks the visible window from the nearest child through pagesInView-1 children
			// after it, with wrap. If the child before it lies past its start or the child after
			// it lies before its end, order has collapsed, so the pane re-anchors on the nearest
			// child and renders again.
			if(children.Length > (pagesInView+1))
			{
				bool aggregationDetected = false;
			
				int childIndexTemp = GetIndexOfClosestToStartPosition();
				int childIndexMax = childIndexTemp + pagesInView-1;
				if(childIndexMax >= children.Length)
				{
					childIndexMax -= children.Length;
				}
				
				int prevIndex = GetPrevIndex(childIndexTemp);
				int nextIndex = GetNextIndex(childIndexMax);
				
				if(axis == Axis.Horizontal)
				{
					aggregationDetected = ( (children[prevIndex].x > children[childIndexTemp].x) || (children[nextIndex].x < children[childIndexMax].x) );
				}
				else
				{
					aggregationDetected = ( (children[prevIndex].y > children[childIndexTemp].y) || (children[nextIndex].y < children[childIndexMax].y) );
				}
				
				if(aggregationDetected == true)
				{
					childIndex = GetIndexOfClosestToStartPosition();
					Render();
					return;
				}
			}
		}
		
		OnPositionChange();
	}
	
	/// <summary>
	/// Realigns looping children after movement in a direction. For direction &gt; 0 it starts at
	/// the child with the lowest coordinate and walks forward cyclically. Each child beyond
	/// -pageSize × pagesInView is moved to one page after its predecessor, as are, with
	/// canResetChildIndexEarly and a negative anchor, children behind the anchor and the anchor
	/// itself. Direction &lt; 0 mirrors this. The final pass runs even without looping.
	/// </summary>
	private void LoopAndAlign(int direction, bool canResetChildIndexEarly)
	{
		if(children.Length == 0)
		{
			return;
		}
		
		int a = 0;
		
		if(loop == true && Mathf.Abs(direction) > 0.5f)
		{
			int childOrder = -1;
			
			Vector2 offset = new Vector2(children[childIndex].x, children[childIndex].y);
			
			bool childIndexOffsetReset = false;
			
			if(axis == Axis.Horizontal)
			{
				if(direction > 0)
				{	
					childIndexOffsetReset = offset.x < 0 && canResetChildIndexEarly;
					
					for(a=0; a<children.Length; a++)
					{
						if(a == 0 || children[a].x < children[childOrder].x)
						{
							childOrder = a;
						}
					}
					
					a = childOrder;
					
					// a never drops below 0 here, so the walk ends only at the break after one
					// full cycle back to childOrder.
					while(a >= 0)
					{
						if(children[a].x < -pageSize*pagesInView || (childIndexOffsetReset == true && (children[a].x < offset.x || a == childIndex)))
						{
							children[a].x = children[GetPrevIndex(a)].x + pageSize;
						}
						
						a++;
						if(a > (children.Length-1))
						{
							a = 0;
						}
						
						if(a == childOrder)
						{
							break;
						}
					}
				}
				
				if(direction < 0)
				{
					childIndexOffsetReset = offset.x > 0 && canResetChildIndexEarly;
					
					for(a=0; a<children.Length; a++)
					{
						if(a == 0 || children[a].x > children[childOrder].x)
						{
							childOrder = a;
						}
					}
					
					a = childOrder;
					
					while(a >= 0)
					{
						if(children[a].x > pageSize*pagesInView || (childIndexOffsetReset == true && (children[a].x > offset.x || a == childIndex)))
						{
							children[a].x = children[GetNextIndex(a)].x - pageSize;
						}
						
						a--;
						
						if(a < 0)
						{
							a = children.Length-1;
						}
						
						if(a == childOrder)
						{
							break;
						}
					}
				}
			}
			
			if(axis == Axis.Vertical)
			{
				if(direction > 0)
				{	
					childIndexOffsetReset = offset.y < 0 && canResetChildIndexEarly;
					
					for(a=0; a<children.Length; a++)
					{
						if(a == 0 || children[a].y < children[childOrder].y)
						{
							childOrder = a;
						}
					}
					
					a = childOrder;
					
					while(a >= 0)
					{
						if(children[a].y < -pageSize*pagesInView || (childIndexOffsetReset == true && (children[a].y < offset.y || a == childIndex)))
						{
							children[a].y = children[GetPrevIndex(a)].y + pageSize;
						}
						
						a++;
						if(a > (children.Length-1))
						{
							a = 0;
						}
						
						if(a == childOrder)
						{
							break;
						}
					}
				}
				
				if(direction < 0)
				{
					childIndexOffsetReset = offset.y > 0 && canResetChildIndexEarly;
					
					for(a=0; a<children.Length; a++)
					{
						if(a == 0 || children[a].y > children[childOrder].y)
						{
							childOrder = a;
						}
					}
					
					a = childOrder;
					
					while(a >= 0)
					{
						if(children[a].y > pageSize*pagesInView || (childIndexOffsetReset == true && (children[a].y > offset.y || a == childIndex)))
						{
							children[a].y = children[GetNextIndex(a)].y - pageSize;
						}
						
						a--;
						if(a < 0)
						{
							a = children.Length-1;
						}
						
						if(a == childOrder)
						{
							break;
						}
					}
				}
			}
		}
		
		// Snaps every non-anchor child to an exact page multiple, using the signed step count that
		// follows the side it currently sits on.
		if(axis == Axis.Horizontal)
		{
			for(a=0; a<children.Length; a++)
			{
				if(a != childIndex)
				{
					children[a].x = children[childIndex].x + GetIndexCountFromStartPosition(a)*pageSize;
				}
			}
		}
		
		if(axis == Axis.Vertical)
		{
			for(a=0; a<children.Length; a++)
			{
				if(a != childIndex)
				{
					children[a].y = children[childIndex].y + GetIndexCountFromStartPosition(a)*pageSize;
				}
			}
		}
		
		OnPositionChange();
	}
	
	/// <summary>
	/// Runs once per drag when the deadzone is passed. It releases the button this pointer pressed
	/// through Input, cancels parent or child panes following the same pointer so only this pane
	/// scrolls, and sends the optional message.
	/// </summary>
	private void OnDragUnlocked()
	{
		for(int a=0; a<pointerTargets.Length; a++)
		{
			if(pointerTargets[a])
			{
				Pointer _pointer = Input.GetPointerByTargetTransform(pointerTargets[a].transform);
				if(_pointer != null)
				{
					if(_pointer.fingerId == pointerId)
					{
						Input.ReleasePointerTargetByTargetTransform(pointerTargets[a].transform);
						break;
					}
				}
			}
		}
		
		// SetPointerId hands the same id to the parent, so both panes may be tracking one finger
		// until the first to unlock cancels the other.
		if(parentScrollpane && parentScrollpane.GetPointerId() == pointerId)
		{
			parentScrollpane.CancelDrag(true);
		}
		if(childScrollpanes != null)
		{
			for(int a=0; a<childScrollpanes.Length; a++)
			{
				Scrollpane _childScrollpane = childScrollpanes[a];
				if(_childScrollpane != null && _childScrollpane.GetPointerId() == pointerId)
				{
					_childScrollpane.CancelDrag(true);
				}
			}
		}
		
		if(dragUnlockCallbackTarget != null && dragUnlockCallbackFunction.Length > 0)
		{
			dragUnlockCallbackTarget.SendMessage(dragUnlockCallbackFunction, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Steps the anchor and validates it. For example, with loop and 4 children, index 3 plus 1
	/// wraps to 0; without loop, the index clamps to children.Length - pagesInView. Setting
	/// smoothAttract makes Animate pull the new anchor to the origin.
	/// </summary>
	public void ChangePageInDirection(int direction)
	{
		childIndex += direction;
		childIndex = GetValidatedIndex(childIndex);
	
		animating = true;
		scrollVelocity.x = 0;
		scrollVelocity.y = 0;
		
		smoothAttract = true;
		
		Render();
	}

	/// <summary>
	/// Looping wraps into range, so -1 with 4 children gives 3 and 9 gives 1. Otherwise the value
	/// is clamped to 0 through max(0, children.Length - pagesInView), and smooth mode with a
	/// smoothLength always gives 0. A looping pane with no children takes the clamp path and
	/// returns 0.
	/// </summary>
	private int GetValidatedIndex(int value)
	{
		if(loop == true && children.Length > 0)
		{
			while(value < 0)
			{
				value += children.Length;
			}
			for(; value > (children.Length-1);)
			{
				value -= children.Length;
			}
		}
		else
		{
			if(value < 0)
			{
				value = 0;
			}
			int pagesMax = children.Length - pagesInView;
			if(pagesMax < 0)
			{
				pagesMax = 0;
			}
			if(value > pagesMax)
			{
				value = pagesMax;
			}
			if(smooth == true && useSmoothLength == true)
			{
				value = 0;
			}
		}
		
		return value;
	}

	/// <summary>
	/// Picks the child whose coordinate has the smallest magnitude, that is the one nearest the
	/// origin. Ties keep the lower index. The result is validated, so a non-looping pane may clamp
	/// it, and with no children it returns 0.
	/// </summary>
	public int GetIndexOfClosestToStartPosition()
	{
		int _childIndex = 0;
		
		if(axis == Axis.Horizontal)
		{
			for(int a=1; a<children.Length; a++)
			{
				if(Mathf.Abs(children[a].x) < Mathf.Abs(children[_childIndex].x))
				{
					_childIndex = a;
				}
			}
		}
		if(axis == Axis.Vertical)
		{
			for(int a=1; a<children.Length; a++)
			{
				if(Mathf.Abs(children[a].y) < Mathf.Abs(children[_childIndex].y))
				{
					_childIndex = a;
				}
			}
		}

		_childIndex = GetValidatedIndex(_childIndex);
		
		return _childIndex;
	}
	
	/// <summary>
	/// Counts signed steps from the anchor to index, walking backward when the child currently sits
	/// below the anchor and wrapping at the array ends. With 5 children, anchor 1 and child 4 below
	/// it, the walk goes 0 then 4, giving -2. The anchor itself gives 0.
	/// </summary>
	private int GetIndexCountFromStartPosition(int index)
	{
		int preferForwardDir = 1;

		if(axis == Axis.Horizontal)
		{
			if(children[index].x < children[childIndex].x)
			{
				preferForwardDir = -1;
			}
		}
		if(axis == Axis.Vertical)
		{
			if(children[index].y < children[childIndex].y)
			{
				preferForwardDir = -1;
			}
		}

		int outStepCount = 0;
		int tmpI = childIndex;
		while (tmpI != index)
		{
			outStepCount += preferForwardDir;
			tmpI += preferForwardDir;
			if(tmpI < 0)
			{
				tmpI = children.Length - 1;
			}
			if (tmpI > (children.Length - 1))
			{
				tmpI = 0;
			}
		}

		return outStepCount;
	}

	/// <summary>
	/// Wraps to the last child and then validates. In a non-looping pane that clamps, so with 5
	/// children and pagesInView 2 the index before 0 becomes 3.
	/// </summary>
	public int GetPrevIndex(int index)
	{
		index--;
		if(index < 0)
		{
			index = children.Length-1;
		}

		index = GetValidatedIndex(index);
		
		return index;
	}
	
	public int GetNextIndex(int index)
	{
		index++;
		if(index > (children.Length-1))
		{
			index = 0;
		}
		
		index = GetValidatedIndex(index);
		
		return index;
	}
	
	public int GetChildCount()
	{
		return children.Length;
	}

	public int GetChildIndex()
	{
		return childIndex;
	}
	
	/// <summary>
	/// Validates the target and ends any drag, clearing velocity and the deadzone lock. An instant
	/// call lays every child out at whole pages with the target at 0. A non-instant call on a
	/// looping pane returns with positions untouched. Otherwise the others are lined up around the
	/// target's current coordinate, leaving Animate to move it on later frames.
	/// </summary>
	public void SetChildIndex(int value, bool instant)
	{
		childIndex = GetValidatedIndex(value);
		OnDragEnd();
		ResetDrag();
		// ResetDrag has just cleared animating, so it has to be set again here.
		animating = !instant;
		
		int a = 0;
		
		float offset = 0;
		
		if(animating == true)
		{
			if(loop == true)
			{
				return;
			}
			if(axis == Axis.Horizontal)
			{
				offset = children[childIndex].x;
			}
			if(axis == Axis.Vertical)
			{
				offset = children[childIndex].y;
			}
		}
		
		if(axis == Axis.Horizontal)
		{
			for(a=0; a<children.Length; a++)
			{
				children[a].x = offset + ((a - childIndex)*pageSize);
			}
		}
		if(axis == Axis.Vertical)
		{
			for(a=0; a<children.Length; a++)
			{
				children[a].y = offset + ((a - childIndex)*pageSize);
			}
		}
		
		OnPositionChange();
	}
	
	private void OnDragEnd()
	{	
		dragging = false;
		
		// Since -2 means no pointer, SetPointerId returns early and the parent keeps whatever id
		// it holds.
		SetPointerId(-2);
	}
	
	public void Reset()
	{
		SetChildIndex(0, true);
	}

	/// <summary>
	/// These links are used for pointer sharing in SetPointerId, for cancellation in OnDragUnlocked
	/// and for release animation in Drag.
	/// </summary>
	public void SetParentAndChildScrollpanes(Scrollpane _parentScrollpane, Scrollpane[] _childScrollpanes)
	{
		parentScrollpane = _parentScrollpane;
		
		childScrollpanes = _childScrollpanes;
	}

	/// <summary>
	/// Each button is wired so that pressing it calls OnPointerTargetDown on this object with its
	/// array index as text. That index must match the array, because OnPointerTargetDown parses it
	/// back.
	/// </summary>
	public void SetPointerTargets(Button[] _pointerTargets, bool bSetDownCallback = true)
	{
		pointerTargets = _pointerTargets;

		if(bSetDownCallback == false)
		{
			return;
		}

		for(int a=0; a<pointerTargets.Length; a++)
		{
			Button pointerTarget = pointerTargets[a];
			pointerTarget.downTarget = gameObject;
			pointerTarget.downFunction = "OnPointerTargetDown";
			pointerTarget.downArgument = a.ToString();
		}
	}

	/// <summary>
	/// Appends the new buttons after the existing ones and numbers them from the old count: with 3
	/// existing buttons, the second new one gets "4".
	/// </summary>
	public void AddPointerTargets(Button[] _pointerTargets, bool bSetDownCallback = true)
	{
		System.Collections.Generic.List<Button> newPointerTargets = new System.Collections.Generic.List<Button>();

		for(int a=0; a<pointerTargets.Length; a++)
		{
			newPointerTargets.Add(pointerTargets[a]);
		}

		for(int a=0; a<_pointerTargets.Length; a++)
		{
			Button pointerTarget = _pointerTargets[a];

			if(bSetDownCallback == true)
			{
				pointerTarget.downTarget = gameObject;
				pointerTarget.downFunction = "OnPointerTargetDown";
				pointerTarget.downArgument = (a + pointerTargets.Length).ToString();
			}

			newPointerTargets.Add(pointerTarget);
		}

		pointerTargets = new Button[newPointerTargets.Count];

		for(int a=0; a<newPointerTargets.Count; a++)
		{
			pointerTargets[a] = newPointerTargets[a];
		}
	}
	
	public void CancelDrag(bool bInstant = false)
	{
		// The local copy shadows the field to remember whether a drag was under way before
		// OnDragEnd clears it.
		bool dragging = this.dragging;
		
		OnDragEnd();
		isDragLocked = true;
		dragTime = 0;
		
		childIndex = GetIndexOfClosestToStartPosition();

		// Only an instant cancel of an actual drag clears velocity and stops animation. Otherwise
		// the current animation state is left to settle.
		if(bInstant == false || dragging == false)
		{
			return;
		}
		
		ResetDrag();
	}
	
	/// <summary>
	/// Called on other panes in the hierarchy; enabling it runs one Animate step at once.
	/// </summary>
	private void SetAnimating(bool _value)
	{
		animating = _value;
		
		if(animating == true)
		{
			Animate();
		}
	}
	
	public bool GetAnimating()
	{
		return animating;
	}

	public bool GetDragging()
	{
		return dragging;
	}

	public bool GetDragLocked()
	{
		return isDragLocked;
	}

	public Transform GetChildAtIndex(int index)
	{
		if(index < 0)
		{
			return null;
		}
		if(index >= children.Length)
		{
			return null;
		}

		return children[index].transform;
	}

	/// <summary>
	/// Ignored while a pointer is already held. int.Parse throws on text that is not a number. The
	/// pointer resting on that button is adopted, and Drag begins following it on the next Update.
	/// </summary>
	public void OnPointerTargetDown(string value)
	{
		if(HasPointer() == true)
		{
			return;
		}

		int a = int.Parse(value);
		
		Pointer _pointer = Input.GetPointerByTargetTransform(pointerTargets[a].transform);
		if(_pointer == null)
		{
			return;
		}

		SetPointerId(_pointer.fingerId);
	}

	public float GetSmoothLength()
	{
		return smoothLength;
	}

	/// <summary>
	/// Reports progress through the smooth range from the first child's coordinate. For example,
	/// with smoothLength 400 and children[0].x at -100 it returns 0.25. Positions at or before the
	/// start give 0, and values are capped at 1.
	/// </summary>
	public float GetSmoothPercent()
	{
		float pos = 0;

		if(axis == Axis.Horizontal)
		{
			pos = -children[0].x;
		}
		if(axis == Axis.Vertical)
		{
			pos = children[0].y;

			if(bInvertVelocityY == true)
			{
				pos *= -1;
			}
		}

		float value = 0;
		if(pos >= 0.0001f)
		{
			value = pos / smoothLength;
			if(value > 1)
			{
				value = 1;
			}
		}

		return value;
	}
	
	private void ResetDrag()
	{
		animating = false;
		isDragLocked = true;
		pointerPosition = Vector2.zero;
		pointerPositionPrevious = Vector2.zero;
		pointerPositionStart = Vector2.zero;
		dragTime = 0;
		scrollVelocity = Vector2.zero;
		// animating was set false just above, so this always clears smoothAttract.
		smoothAttract = animating;
		scrollVelocitiesIndex = 0;
	}

	/// <summary>
	/// The inverse of GetSmoothPercent: it places children[0] at the matching coordinate without
	/// clamping value or calling Render, so the other children are not moved here.
	/// </summary>
	public void SetSmoothPercent(float value)
	{
		if(dragging == true)
		{
			OnDragEnd();
		}
		ResetDrag();

		if(children.Length == 0)
		{
			return;
		}

		if(axis == Axis.Horizontal)
		{
			children[0].x = -smoothLength * value;
		}
		if(axis == Axis.Vertical)
		{
			if(bInvertVelocityY == true)
			{
				value *= -1;
			}

			children[0].y = smoothLength * value;
		}
		
		OnPositionChange();
	}

	private void OnPositionChange()
	{
		if(OnAnimate != null)
		{
			OnAnimate(this);
		}
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Any change cancels the current drag without
	/// resetting velocity, and while disabled Update drops the pointer every frame.
	/// </summary>
	public void EnableDrag(bool bValue)
	{
		if(bEnableDrag == bValue)
		{
			return;
		}
		
		bEnableDrag = bValue;

		CancelDrag(false);
	}

	public bool GetEnableDrag()
	{
		return bEnableDrag;
	}
	
	/// <summary>
	/// The target is always wired, but its index argument is written only when it is found in
	/// pointerTargets.
	/// </summary>
	public void AssignUnsetListedPointerTarget(Button target)
	{
		target.downTarget = gameObject;
		target.downFunction = "OnPointerTargetDown";

		for(int a=0; a<pointerTargets.Length; a++)
		{
			if(pointerTargets[a] != target)
			{
				continue;
			}

			pointerTargets[a].downArgument = a.ToString();

			break;
		}
	}

	/// <summary>
	/// A real id is pushed up to the parent if the parent holds none, and from there up the chain.
	/// Clearing to -2 is not propagated.
	/// </summary>
	public void SetPointerId(int value)
	{
		pointerId = value;

		if(HasPointer() == false)
		{
			return;
		}

		if(parentScrollpane != null)
		{
			if(parentScrollpane.HasPointer() == false)
			{
				parentScrollpane.SetPointerId(pointerId);
			}
		}
	}

	public int GetPointerId()
	{
		return pointerId;
	}

	public bool HasPointer()
	{
		// Any id above -2 counts as held, including -1.
		return (pointerId > -2);
	}

	public void SetLength(float value, bool bToggleEnableDrag)
	{
		float previousSmoothLength = smoothLength;
		
		// The scrollable range is the content length minus one visible window: for example, length
		// 1000 with pageSize 300 gives 700, with a floor of 0.
		smoothLength = value - pageSize;
		if(smoothLength < 0)
		{
			smoothLength = 0;
		}
		useSmoothLength = true;

		// A shrinking range runs one Animate step so that content now past the end starts moving
		// back.
		if(previousSmoothLength > smoothLength)
		{
			animating = true;
			Animate();
		}

		if(bToggleEnableDrag == false)
		{
			return;
		}

		// Drag is enabled only when there is something to scroll.
		EnableDrag(smoothLength > 0.0001f);
	}

	/// <summary>
	/// Layout is not redone here; the new count takes effect on the next Render or index
	/// validation.
	/// </summary>
	public void SetPagesInView(int value)
	{
		if(value < 1)
		{
			value = 1;
		}
		pagesInView = value;
	}
	
	public int GetPagesInView()
	{
		return pagesInView;
	}
	
	/// <summary>
	/// Reports how far either end has been pulled past its limit, in pages, signed and clamped to
	/// [-1, 1]. Horizontally, with pageSize 200 and children[0].x at 50, it returns -0.25, and
	/// overshoot at the far end gives a positive value; the vertical signs are reversed. At least
	/// one child must exist once smoothLength is set.
	/// </summary>
	public float GetOverflowPercent()
	{
		float value = 0;
		
		if(!useSmoothLength || smoothLength < 0.0001f)
		{
			return value;
		}
		
		ScrollpaneChild c0 = children[0];
		ScrollpaneChild c1 = children[children.Length - 1];
		
		if(axis == Axis.Horizontal)
		{
			if(c0.x > 0)
			{
				value = -c0.x / pageSize;
			}
			else if(-c1.x > smoothLength)
			{
				value = -(c1.x + smoothLength) / pageSize;
			}
		}
		else
		{
			if(c0.y > 0)
			{
				value = c0.y / pageSize;
			}
			else if(-c1.y > smoothLength)
			{
				value = (c1.y + smoothLength) / pageSize;
			}
		}
		
		value = Mathf.Clamp(value, -1.0f, 1.0f);
		
		return value;
	}

	public void SetPageSize(float value)
	{
		// An unchanged size, within 0.0001, also clears animating. A changed size runs one Animate
		// step, which re-renders at the new spacing.
		animating = (Mathf.Abs(pageSize - value) >= 0.0001f);
		pageSize = value;

		if(animating == true)
		{
			Animate();
		}
	}

	/// <summary>
	/// Cancels any drag, clamps the window to 0 or more and derives smoothLength as in SetLength.
	/// One Animate step runs if either the page size or the range shrank, for example a window
	/// reduced from 400 to 300, so that children settle into the new bounds.
	/// </summary>
	public void SetLengthAndWindowSize(float length, float windowSize, bool bToggleEnableDrag)
	{
		CancelDrag(false);

		bool bRunAnimateAtEnd = false;

		float previousPageSize = pageSize;
		pageSize = windowSize;
		if(pageSize < 0)
		{
			pageSize = 0;
		}

		if(previousPageSize > pageSize)
		{
			bRunAnimateAtEnd = true;
		}
		
		float previousSmoothLength = smoothLength;
		smoothLength = length - pageSize;
		if(smoothLength < 0)
		{
			smoothLength = 0;
		}
		useSmoothLength = true;

		if(previousSmoothLength > smoothLength)
		{
			bRunAnimateAtEnd = true;
		}

		if(bRunAnimateAtEnd == true)
		{
			animating = true;
			Animate();
		}

		if(bToggleEnableDrag == false)
		{
			return;
		}

		EnableDrag(smoothLength > 0.0001f);
	}
}

} // namespace Zalrarix.UI
