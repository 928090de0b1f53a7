/*
 * Holds the grid size, 128 by 128 by default, which can be set per object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lorvora.UI;
using Lorvora;
using Lorvora.Assets;

namespace Lorvora.Scenes.ImageSplitter
{
	public class Scene : MonoBehaviour
	{
		public int gridWidth = 128;
		public int gridHeight = 128;
	}
}
