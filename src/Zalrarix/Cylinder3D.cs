/*
 * Orbits a camera around a focus point by turning it about its up axis, slides it along its own up
 * axis for vertical scrolling, and sets its distance from the zoom factor. Each frame Update runs
 * Zoom and then Pan. Zoom turns a pinch, a two-button mouse drag or the wheel into the zoom value
 * and sets zooming, which Pan reads to stop dragging and to hold the pinch midpoint in place. Pan
 * follows one pointer, taken from the pointer-target buttons, a single button or raw mouse and
 * touch, and turns its frame deltas into rotation, scroll and release inertia. Pan then rebuilds
 * the camera position through SetCameraRotation. Init must run first, because zoom 1 means the
 * camera distance measured there.
 */
using Zalrarix.UI;
using UnityEngine;

namespace Zalrarix
{
	public class Cylinder3D : MonoBehaviour
	{
		/// <summary>
		/// Update does nothing while this is null; every placement is read from and written to its
		/// transform.
		/// </summary>
		public Camera cam3D;
		/// <summary>
		/// The camera orbits this point; its camera-space z is the viewing distance used by zoom.
		/// </summary>
		public Vector3 focusPosition = Vector3.zero;
		/// <summary>
		/// Subtracted from the view distance in GetFrustumHeight, so visible height is measured at
		/// the object's surface.
		/// </summary>
		[HideInInspector] public float objRadius = 0.5f;
		/// <summary>
		/// Vertical scroll is bounded to this height, centred on the focus, by
		/// GetOverlapOutOfBounds.
		/// </summary>
		[HideInInspector] public float objHeight = 1.0f;
		[HideInInspector] public bool bEnableInput = true;
		private bool enablePan = true;
		/// <summary>
		/// Only the x delta is scaled by this and the screen ratio; the y delta stays in raw
		/// pixels.
		/// </summary>
		public float panVelocityDragMultiplierX = 0.125f;
		public float panVelocityDragMultiplierY = 0.125f;
		/// <summary>
		/// After release, velocity lerps toward zero by deltaTime times this each frame; at 60 fps
		/// that removes about 6.7% per frame.
		/// </summary>
		public float panVelocityFrictionLerp = 4.0f;
		public bool enableZoom = true;
		private bool zooming = false;
		/// <summary>
		/// Rate per second at which zoom lerps back into [minZoom, maxZoom] when no pinch is
		/// active.
		/// </summary>
		private float bounceVelocity = 6.0f;
		/// <summary>
		/// Divides defaultCameraDistance in GetCameraPositionByRotation, so zoom 2 puts the camera
		/// at half the starting distance.
		/// </summary>
		private float zoom = 1.0f;
		/// <summary>
		/// Midpoint of the two pinch points; Pan keeps the world height under it steady while
		/// zooming.
		/// </summary>
		private Vector2 pinchScreenPoint = Vector2.zero;
		private float defaultCameraDistance = 1.0f;
		/// <summary>
		/// Half the distance between the pinch points on the previous frame; the ratio to the
		/// current value drives the zoom change.
		/// </summary>
		private float previousPinchDistance = 1.0f;
		private int fingerId1 = 0;
		private int fingerId2 = 0;
		private bool zeroPanVelocityOnZoom = false;
		/// <summary>
		/// minZoom and maxZoom form the soft range that a pinch is resisted beyond and bounces back
		/// into.
		/// </summary>
		[HideInInspector] public float minZoom = 1.0f;
		[HideInInspector] public float maxZoom = 2.0f;
		/// <summary>
		/// Hard stops: zoom is clamped into [minZoomStop, maxZoomStop] every frame.
		/// </summary>
		[HideInInspector] public float minZoomStop = 0.5f;
		[HideInInspector] public float maxZoomStop = 2.5f;
		private Quaternion focusRotation = Quaternion.identity;
		/// <summary>
		/// True until the drag passes the start threshold; while true, drag motion is not applied
		/// and release gives no inertia.
		/// </summary>
		private bool isDragLocked = true;
		private Vector2 touchPosition = Vector2.zero;
		private Vector2 touchPositionPrevious = Vector2.zero;
		private Vector2 touchPositionStart = Vector2.zero;
		private Vector2 panVelocity = Vector2.zero;
		private bool panning = false;
		/// <summary>
		/// Holds the most recent per-frame pan deltas, oldest first, for the release velocity.
		/// </summary>
		private Vector2[] panDistances = new Vector2[3];
		private int panDistancesIndex = 0;
		/// <summary>
		/// When not empty, Pan follows only the finger registered through OnPointerTargetDown.
		/// </summary>
		private Button[] pointerTargets = new Button[0];
		/// <summary>
		/// -2 means no pointer is held; HasPointer tests for anything above it.
		/// </summary>
		private int pointerId = -2;
		/// <summary>
		/// Used as the pan source when there are no pointer targets; SetPointerTargets appends it
		/// to the target list.
		/// </summary>
		public Button button;
		private GameObject dragUnlockCallbackTarget;
		private string dragUnlockCallbackFunction;
		/// <summary>
		/// Unity input manager axis read for wheel zoom.
		/// </summary>
		private string strMouseScrollwheel = "Mouse ScrollWheel";
		[HideInInspector] public float panVelocityReleaseScale = 1.0f;
		/// <summary>
		/// Base rotation in clamped mode; the yaw in degreesClampedAxisY is applied on top of it
		/// each frame.
		/// </summary>
		[HideInInspector] public Quaternion defaultRotation = Quaternion.identity;
		[HideInInspector] public bool bRotateClampedAroundAxisY = false;
		[HideInInspector] public bool bScaleRotationByZoom = false;
		/// <summary>
		/// Current yaw in clamped mode; it may pass the min and max limits by up to the matching
		/// cap, so min 0 with cap 90 gives a hard floor of -90.
		/// </summary>
		[HideInInspector] public float degreesClampedAxisY = 0.0f;
		[HideInInspector] public float minDegreesClampedAxisY = 0.0f;
		[HideInInspector] public float maxDegreesClampedAxisY = 90.0f;
		[HideInInspector] public float minDegreesCapClampedAxisY = 90.0f;
		[HideInInspector] public float maxDegreesCapClampedAxisY = 90.0f;
		/// <summary>
		/// When false, the vertical pan delta is zeroed, so dragging only rotates.
		/// </summary>
		[HideInInspector] public bool bEnableVerticalScroll = true;

		/// <summary>
		/// Must be called before the controller is used; the camera's distance to the focus at this
		/// moment becomes the distance for zoom 1.
		/// </summary>
		public void Init(Camera _cam3D, Vector3 _focusPosition, float _objRadius = 0.5f, float _objHeight = 1.0f)
		{
			cam3D = _cam3D;
			focusPosition = _focusPosition;
			objRadius = _objRadius;
			objHeight = _objHeight;
			// The absolute camera-space z of the focus, so a focus behind the camera still gives a
			// positive distance.
			defaultCameraDistance = Mathf.Abs(GetCameraLocalPosition().z);
		}

		//Update is called once per frame
		public void Update()
		{
			if (cam3D == null)
			{
				return;
			}
			// Releases a held pointer when input is switched off, so Pan stops following it.
			if (HasPointer())
			{
				if (!bEnableInput || !Input.ArePointersEnabled())
				{
					//release
					SetPointerId(-2);
				}
			}
			// Zoom runs first so that Pan sees this frame's zooming flag and pinch midpoint.
			Zoom();
			Pan();
		}

		public void OnEnable()
		{
		}

		public void OnDisable()
		{
		}

		private void Pan()
		{
			bool touching = false;
			Pointer pointer = null;
			// Chooses the pan source in priority order: the registered target finger, then the
			// single button, then raw mouse or touch.
			if (pointerTargets.Length > 0)
			{
				if (HasPointer())
				{
					pointer = Input.GetPointerByFingerId(pointerId);
					touching = pointer != null;
					// The registered finger no longer exists, so the id is cleared and the drag
					// ends.
					if (!touching)
					{
						SetPointerId(-2);
					}
				}
			}
			else if (button != null)
			{
				pointer = Input.GetPointerByTargetTransform(button.transform);
				touching = button.GetPressing();
			}
			else
			{
				// Raw input counts the left mouse button only with no touches, or exactly one
				// touch; two touches are left to Zoom.
				touching = (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.touchCount == 0) || UnityEngine.Input.touchCount == 1;
			}
			if (touching)
			{
				// A pinch or disabled input cancels touching, which ends panning below.
				if (!enablePan || zooming)
				{
					touching = false;
				}
				else if (!bEnableInput || !Input.ArePointersEnabled())
				{
					touching = false;
				}
			}
			if (touching)
			{
				// A new drag starts when none is running or the pointer has just gone down, so a
				// fresh touch resets the start point and clears inertia.
				if (!panning || (pointer != null && pointer.state == Pointer.State.Down))
				{
					if (pointer != null)
					{
						touchPosition = pointer.position;
					}
					else
					{
						if (UnityEngine.Input.touchCount > 0)
						{
							touchPosition = UnityEngine.Input.GetTouch(0).position;
						}
						else
						{
							touchPosition = UnityEngine.Input.mousePosition;
						}
					}
					
					touchPositionStart = touchPosition;
					panVelocity = Vector2.zero;
					panning = true;
					isDragLocked = true;
					panDistancesIndex = 0;
				}
			}
			else
			{
				panning = false;
			}
			if (panning)
			{
				// The previous position is kept so the per-frame delta can be taken after the new
				// position is read.
				touchPositionPrevious = touchPosition;
				if (pointer != null)
				{
					touchPosition = pointer.position;
				}
				else
				{
					if (UnityEngine.Input.touchCount > 0)
					{
						touchPosition = UnityEngine.Input.GetTouch(0).position;
					}
					else
					{
						touchPosition = UnityEngine.Input.mousePosition;
					}
				}
				//calculate panVelocity
				float screenDiv1 = 0;
				// screenDiv1 is half the current shorter screen side and screenDiv2 is half the
				// shorter default side. Their ratio normalizes pixel deltas: at 1080x1920 against
				// a default of 540x960, the ratio is 0.5, so a 40 px drag gives 40*0.5*0.125 = 2.5
				// degrees.
				if (UnityEngine.Screen.width >= UnityEngine.Screen.height)
				{
					screenDiv1 = UnityEngine.Screen.height * 0.5f;
				} else
				{
					screenDiv1 = UnityEngine.Screen.width * 0.5f;
				}
				float screenDiv2 = 0;
				if (Screen.defaultSize.x >= Screen.defaultSize.y)
				{
					screenDiv2 = Screen.defaultSize.y * 0.5f;
				}
				else
				{
					screenDiv2 = Screen.defaultSize.x * 0.5f;
				}

				//set lock if there isn't already one, check for when we want to unlock
				if (isDragLocked)
				{
					Vector2 dragVector = touchPosition - touchPositionStart;
					// The drag must travel 1/45 of half the shorter side before it counts; at 1080
					// px wide that is 12 px.
					float dragThreshold = (1.0f / 45) * screenDiv1;
					if (dragVector.magnitude >= dragThreshold)
					{
						// Unlocking releases the pointer targets and fires the drag-unlock
						// callback once per drag.
						isDragLocked = false;
						//when we are unlocked
						OnDragUnlocked();
					}
				}
				float screenDivCombine = screenDiv2 / screenDiv1;
				panVelocity.x = ((touchPosition.x - touchPositionPrevious.x) * screenDivCombine) * panVelocityDragMultiplierX;
				// At zoom 2 the same drag rotates half as far.
				if (bScaleRotationByZoom && zoom > 0)
				{
					panVelocity.x /= zoom;
				}
				panVelocity.y = (touchPosition.y - touchPositionPrevious.y);
				if (!bEnableVerticalScroll)
				{
					panVelocity.y = 0;
				}

				// Fills slots 0, 1, 2 in turn, then shifts entries left and writes to the last
				// slot, so the buffer holds the last three deltas.
				int newVelIndex = panDistancesIndex;
				panDistancesIndex++;
				if (panDistancesIndex > panDistances.Length)
				{
					panDistancesIndex = panDistances.Length;
					newVelIndex = panDistances.Length - 1;
					for (int i = 0; i < newVelIndex; i++)
					{
						panDistances[i] = panDistances[i + 1];
					}
				}
				panDistances[newVelIndex] = panVelocity;
			} else if (!isDragLocked)
			{
				//take the panDistances and perform release velocity
				Vector2 releaseDistance = new Vector2();
				// On release after an unlocked drag, the deltas in slots 0 to panDistancesIndex - 1
				// are summed and divided by their count, panDistancesIndex, when it is positive.
				int divCount = panDistancesIndex;
				if (divCount < 0)
				{
					divCount = 0;
				}
				for (int i = divCount - 1; i >= 0; i--)
				{
					releaseDistance += panDistances[i];
				}
				if (divCount > 0)
				{
					releaseDistance /= divCount;
				}
				// Scaling by the target frame rate, or the frame rate itself when none is set,
				// turns a per-frame delta into a per-second velocity, which is multiplied by
				// deltaTime again below.
				panVelocity = releaseDistance * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 1f / Time.unscaledDeltaTime);
				panVelocity *= panVelocityReleaseScale;
				isDragLocked = true;
				panDistancesIndex = 0;
			}
			if (zeroPanVelocityOnZoom)
			{
				if (zooming)
				{
					panVelocity = Vector2.zero;
				}
			}

			// While dragging, the raw frame delta moves the camera directly, or nothing moves
			// while locked. After release, velocity times deltaTime is applied and then decays.
			Vector2 panVelocityUsed = panVelocity;
			if (panning)
			{
				if (isDragLocked)
				{
					panVelocityUsed = Vector2.zero;
				}
			}
			else
			{
				panVelocityUsed *= Time.deltaTime;
				panVelocity = Vector2.Lerp(panVelocity, Vector2.zero, Time.deltaTime * panVelocityFrictionLerp);
			}

			//zoom fix
			if (zooming)
			{
				// SetCameraRotation with the unchanged rotation moves the camera to the distance
				// for the new zoom. The world point under the pinch midpoint is sampled before and
				// after, and the y shift is undone, so the pinched spot keeps its height.
				Vector3 worldPointStart = cam3D.ScreenToWorldPoint(new Vector3(pinchScreenPoint.x, pinchScreenPoint.y, GetCameraLocalPosition().z));
				
				SetCameraRotation(cam3D.transform.rotation);
				
				Vector3 worldPointEnd = cam3D.ScreenToWorldPoint(new Vector3(pinchScreenPoint.x, pinchScreenPoint.y, GetCameraLocalPosition().z));
				
				cam3D.transform.position -= new Vector3(0, (worldPointEnd.y - worldPointStart.y), 0);
			}

			// Clamped mode rebuilds the rotation from defaultRotation plus the stored yaw instead
			// of adding to the current rotation.
			if (bRotateClampedAroundAxisY)
			{
				float newDegreesChange = panVelocityUsed.x;

				bool bCapValue = false;
				float degreesChange = 0;
				float maxDegreesCapped = 90;
				// Moving further past a soft limit is damped by how far past it already is. With
				// min 0, cap 90 and yaw -45, lerp is 0.5, so a -2 step becomes -1 and the velocity
				// is halved too.
				if (newDegreesChange < 0 && degreesClampedAxisY < minDegreesClampedAxisY)
				{
					bCapValue = true;
					degreesChange = minDegreesClampedAxisY - degreesClampedAxisY;
					maxDegreesCapped = minDegreesCapClampedAxisY;
				} else if (newDegreesChange > 0 && degreesClampedAxisY > maxDegreesClampedAxisY)
				{
					bCapValue = true;
					degreesChange = maxDegreesClampedAxisY - degreesClampedAxisY;
					maxDegreesCapped = maxDegreesCapClampedAxisY;
				}

				if (bCapValue)
				{
					if (maxDegreesCapped > 0)
					{
						float lerp = Mathf.Clamp(Mathf.Abs(degreesChange) / maxDegreesCapped, 0, 1);
						float multiplier = 1.0f - lerp;
						newDegreesChange *= multiplier;
						panVelocity.x *= multiplier;
					}
					else
					{
						// A cap of zero stops all outward motion at the soft limit.
						newDegreesChange = 0;
						panVelocity.x = 0;
					}
				}
				
				degreesClampedAxisY += newDegreesChange;
				// Hard limits sit at min minus cap and max plus cap; velocity is zeroed there only
				// when it was pushing outward.
				if (degreesClampedAxisY < minDegreesClampedAxisY - minDegreesCapClampedAxisY)
				{
					degreesClampedAxisY = minDegreesClampedAxisY - minDegreesCapClampedAxisY;
					if (bCapValue)
					{
						panVelocity.x = 0;
					}
				}
				if (degreesClampedAxisY > maxDegreesClampedAxisY + maxDegreesCapClampedAxisY)
				{
					degreesClampedAxisY = maxDegreesClampedAxisY + maxDegreesCapClampedAxisY;
					if (bCapValue)
					{
						panVelocity.x = 0;
					}
				}
				//try to bounce back if its outside the range
				if (!panning)
				{
					float speed = 8;
					if (degreesClampedAxisY < minDegreesClampedAxisY)
					{
						degreesClampedAxisY = Mathf.Lerp(degreesClampedAxisY, minDegreesClampedAxisY, speed * Time.deltaTime);
					}
					if (degreesClampedAxisY > maxDegreesClampedAxisY)
					{
						degreesClampedAxisY = Mathf.Lerp(degreesClampedAxisY, maxDegreesClampedAxisY, speed * Time.deltaTime);
					}
				}
				Quaternion rotToBe = defaultRotation;
				rotToBe *= Quaternion.AngleAxis(degreesClampedAxisY, Vector3.up);
				SetCameraRotation(rotToBe);
			}
			else
			{
				// Free mode adds the yaw to the current rotation, so rotation keeps accumulating
				// without limit.
				Quaternion rotToBe = cam3D.transform.rotation;
				rotToBe *= Quaternion.AngleAxis(panVelocityUsed.x, Vector3.up);
				SetCameraRotation(rotToBe);
			}

			Vector3 localPosition = GetCameraLocalPosition();

			// Converts the pixel delta into a distance at the focus depth: screen centre and
			// centre plus delta are projected to world space and compared in camera space. Only y
			// is used.
			Vector3 centerPos = new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, localPosition.z);
			Vector3 endPos = centerPos;
			endPos.x += panVelocityUsed.x;
			endPos.y += panVelocityUsed.y;
			Vector3 start2World = cam3D.ScreenToWorldPoint(centerPos);
			Vector3 end2World = cam3D.ScreenToWorldPoint(endPos);
			Vector3 distance = cam3D.transform.InverseTransformPoint(end2World) - cam3D.transform.InverseTransformPoint(start2World);

			float distanceBoundY = GetOverlapOutOfBounds();
			if (Mathf.Abs(distanceBoundY) >= 0.0001f)
			{
				// True when panVelocity.y moves the camera further past the bound it already
				// overlaps, or is zero while below the bottom.
				bool headedBack = (((distanceBoundY > 0.0f) == (-panVelocity.y > 0.0f)));
				if (panning)
				{
					//do a "restraint" to "added" distance
					if (headedBack)
					{
						// Resistance grows with overlap: an overlap of 0.2 with a frustum height
						// of 0.8 removes 25% of the drag.
						float scale = Mathf.Abs(distanceBoundY) / GetFrustumHeight(localPosition);
						scale = Mathf.Clamp(scale, 0, 1);
						distance.y -= distance.y * scale;
					}
				}
				// No correction is applied while touching or pinching. After release, 10% of the
				// overlap is corrected each frame and outward velocity shrinks by a quarter per
				// frame.
				if (panning || zooming)
				{
					distanceBoundY = 0;
				} else
				{
					if (headedBack)
					{
						panVelocity.y *= 0.75f;
					}
					distanceBoundY *= 0.1f;
				}
			} else
			{
				distanceBoundY = 0;
			}

			// The sign is negative so that dragging content upward moves the camera down.
			cam3D.transform.position += cam3D.transform.up * -distance.y;
			cam3D.transform.position += cam3D.transform.up * -distanceBoundY;
		}

		private void Zoom()
		{
			// With zoom off, zooming is forced false so Pan never treats a pinch as active.
			if (!enableZoom)
			{
				zooming = false;
				return;
			}
			// Once a pinch is running, finger detection is skipped and the stored finger ids are
			// reused.
			bool bWasZooming = zooming;
			zooming = false;

			{
				Vector3 pointerPosition;
				Vector3 secondPointerPosition;//used for first mouse click
				pointerPosition = Vector3.zero;
				secondPointerPosition = Vector3.zero;//used for first mouse click

				//check inputs for zoom
				if (bEnableInput && Input.ArePointersEnabled())
				{
					if (UnityEngine.Input.touchCount > 0)
					{
						bool canZoom = bWasZooming;
						if (!canZoom)
						{
							// With buttons, finger one is the pan finger. Finger two must be
							// another pointer that went down this frame inside the camera's
							// viewport rect, converted from normalized coordinates to pixels.
							if (button || pointerTargets.Length > 0)
							{
								if (pointerTargets.Length > 0)
								{
									if (HasPointer())
									{
										fingerId1 = pointerId;
										canZoom = true;
									}
								} else if (button.GetPressing())
								{
									fingerId1 = Input.GetPointerByTargetTransform(button.transform).fingerId;
									canZoom = true;
								}
								if (canZoom)
								{
									canZoom = false;
									//finger2
									for (int i = 0; i < Input.pointerCount; i++)
									{
										Pointer touch = Input.GetPointerByIndex(i);
										if (touch.fingerId != fingerId1 && touch.state == Pointer.State.Down)
										{
											float screenWidth = UnityEngine.Screen.width;
											float screenHeight = UnityEngine.Screen.height;
											float camXStart = screenWidth * cam3D.rect.x;
											float camYStart = screenHeight * cam3D.rect.y;
											float camXEnd = camXStart + screenWidth * cam3D.rect.width;
											float camYEnd = camYStart + screenHeight * cam3D.rect.height;
											//one more check to see if this finger is actually touching this camera
											if (touch.position.x < camXStart || touch.position.x > camXEnd || touch.position.y < camYStart || touch.position.y > camYEnd)
											{
												continue;
											}
											fingerId2 = touch.fingerId;
											canZoom = true;
											break;
										}
									}
								}
							}
							else if (UnityEngine.Input.touchCount > 1)
							{
								fingerId1 = UnityEngine.Input.GetTouch(0).fingerId;
								fingerId2 = UnityEngine.Input.GetTouch(1).fingerId;
								canZoom = true;
							}
						}
						if (canZoom)
						{
							int pointersFound = 0;
							for (int i = 0; i < Input.pointerCount; i++)
							{
								Pointer touch = Input.GetPointerByIndex(i);
								if (touch.fingerId == fingerId1)
								{
									pointerPosition = touch.position;
									pointersFound++;
								}
								if (touch.fingerId == fingerId2)
								{
									secondPointerPosition = touch.position;
									pointersFound++;
								}
							}
							// Both fingers must still be present, otherwise the pinch ends this
							// frame.
							if (pointersFound == 2)
							{
								zooming = true;
							}
						}
					}
					else if (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.GetMouseButton(1))
					{
						//here is where we we decide if this was initiated on the mouse
						bool passTouchTest = false;
						if (button || pointerTargets.Length > 0)
						{
							if (pointerTargets.Length > 0)
							{
								if (HasPointer())
								{
									passTouchTest = true;
								}
							}
							else if (button.GetPressing())
							{
								passTouchTest = true;
							}
						} else
						{
							passTouchTest = true;
						}
						if (passTouchTest)
						{
							pointerPosition = UnityEngine.Input.mousePosition;
							float screenWidth = UnityEngine.Screen.width;
							float screenHeight = UnityEngine.Screen.height;
							secondPointerPosition = new Vector2(screenWidth * cam3D.rect.x + (screenWidth * cam3D.rect.width) * 0.5f, screenHeight * cam3D.rect.y + (screenHeight * cam3D.rect.height) * 0.5f);
							secondPointerPosition.x += (secondPointerPosition.x - pointerPosition.x);
							secondPointerPosition.y += (secondPointerPosition.y - pointerPosition.y);
							zooming = true;
						}
					}
				}
				
				if (!zooming)
				{
					// With no pinch, zoom eases back into the soft range at bounceVelocity per
					// second.
					float bounceZoom = zoom;
					if (zoom < minZoom)
					{
						bounceZoom = minZoom;
					}
					if (zoom > maxZoom)
					{
						bounceZoom = maxZoom;
					}
					zoom = Mathf.Lerp(zoom, bounceZoom, Time.deltaTime * bounceVelocity);
					float mouseScrollView = UnityEngine.Input.GetAxis(strMouseScrollwheel);
					// Wheel values at or below 0.0999 are ignored, and the wheel works only over
					// this camera's viewport. One axis unit adds one zoom unit, clamped to the
					// soft range without overshoot.
					if (bEnableInput && Mathf.Abs(mouseScrollView) > 0.0999f)
					{
						float screenWidth = UnityEngine.Screen.width;
						float screenHeight = UnityEngine.Screen.height;
						float camXStart = screenWidth * cam3D.rect.x;
						float camYStart = screenHeight * cam3D.rect.y;
						float camXEnd = camXStart + screenWidth * cam3D.rect.width;
						float camYEnd = camYStart + screenHeight * cam3D.rect.height;
						if (UnityEngine.Input.mousePosition.x >= camXStart && UnityEngine.Input.mousePosition.x <= camXEnd && UnityEngine.Input.mousePosition.y >= camYStart && UnityEngine.Input.mousePosition.y <= camYEnd)
						{
							//zoom power
							zoom += mouseScrollView * 1;
							if (zoom < minZoom)
							{
								zoom = minZoom;
							}
							if (zoom > maxZoom)
							{
								zoom = maxZoom;
							}
						}
					}

					// The wheel path also applies the hard stops before returning.
					if (zoom < minZoomStop)
					{
						zoom = minZoomStop;
					}
					if (zoom > maxZoomStop)
					{
						zoom = maxZoomStop;
					}

					RenderZoom();
					return;
				}

				//zooming loop
				float pinchDistance = Vector2.Distance(pointerPosition, secondPointerPosition) * 0.5f;
				// On the first pinch frame the baseline is set so the ratio is 1, and button
				// targets let go of their pointers.
				if (!bWasZooming)
				{
					previousPinchDistance = pinchDistance;
					ReleasePointerTargets();
				}

				float ratioDelta = 1;

				if (previousPinchDistance > 0.0001f)
				{
					// With a previous value of 100 and a current value of 110, the ratio is 1.1
					// and newChange is -0.1, so zoom rises by 0.1.
					ratioDelta = pinchDistance / previousPinchDistance;
				}
				previousPinchDistance = pinchDistance;
				pinchScreenPoint = pointerPosition + (secondPointerPosition - pointerPosition) * 0.5f;

				float newChange = 1.0f - ratioDelta;
				zoom -= newChange;
				// Moving past a soft limit is undone, cut to a quarter, then scaled by the room
				// left to the stop. With max 2, stop 2.5, zoom 2.25 and change -0.1, the step
				// becomes -0.025, then -0.0125 at halfway, giving zoom 2.2625.
				if ((zoom < minZoom && newChange > 0) || (zoom > maxZoom && newChange < 0))
				{
					zoom += newChange;
					newChange *= 0.25f;
					if (zoom < minZoom && minZoomStop < minZoom)
					{
						float zoomLerpMax = Mathf.Abs(minZoom - minZoomStop);
						if (zoomLerpMax > 0.0001f)
						{
							float zoomLerpCurrent = Mathf.Abs(minZoom - zoom);
							newChange *= 1 - Mathf.Clamp(zoomLerpCurrent / zoomLerpMax, 0, 1);
						}
					}
					if (zoom > maxZoom && maxZoomStop > maxZoom)
					{
						float zoomLerpMax = Mathf.Abs(maxZoom - maxZoomStop);
						if (zoomLerpMax > 0.0001f)
						{
							float zoomLerpCurrent = Mathf.Abs(maxZoom - zoom);
							newChange *= 1 - Mathf.Clamp(zoomLerpCurrent / zoomLerpMax, 0, 1);
						}
					}
					zoom -= newChange;
				}

				// Hard stops hold whatever the pinch did.
				if (zoom < minZoomStop)
				{
					zoom = minZoomStop;
				}
				if (zoom > maxZoomStop)
				{
					zoom = maxZoomStop;
				}

				RenderZoom();
			}
		}

		private void RenderZoom()
		{
		}

		/// <summary>
		/// Visible height at the object's surface is 2 * d * tan(fov/2). At distance 3, radius 0.5
		/// and a 60-degree fov, that is about 2.89.
		/// </summary>
		private float GetFrustumHeight(Vector3 localPosition)
		{
			float distance = localPosition.z - objRadius;
			return 2.0f * distance * Mathf.Tan(cam3D.fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		/// <summary>
		/// Gets the amount of overlap out of the bounds of the cam's frustum height
		/// </summary>
		/// <returns></returns>
		private float GetOverlapOutOfBounds()
		{
			//get worldposition
			Vector3 localPosition = GetCameraLocalPosition();

			//frustrum
			float frustumHeight = GetFrustumHeight(localPosition);
			// The camera's offset above the focus along its own up axis.
			float centerPositionY = -localPosition.y;

			float frusTop = centerPositionY + frustumHeight * 0.5f;
			float frusBottom = frusTop - frustumHeight;
			float halfHeight = this.objHeight * 0.5f;
			float topTail = halfHeight;
			float bottomTail = -halfHeight;

			float onOutOfBounds = 0;
			
			// If the view is taller than the object, the whole offset counts as overlap, which
			// pulls the camera back to centre.
			if (frustumHeight > this.objHeight)
			{
				//too far zoomed out (Y wise)
				if (Mathf.Abs(localPosition.y) > 0)
				{
					onOutOfBounds = -localPosition.y;
				}
			} else
			{
				// Positive when the view's top passes the object's top, negative when its bottom
				// passes the bottom. With height 1, frustum 0.8 and offset 0.2, the top is 0.6 and
				// the result is 0.1.
				if (frusTop > topTail)
				{
					onOutOfBounds += frusTop - topTail;
				}
				else if (frusBottom < bottomTail)
				{
					onOutOfBounds += frusBottom - bottomTail;
				}
			}

			return onOutOfBounds;
		}

		public Vector3 GetCameraLocalPosition()
		{
			// The focus in camera space: z is the distance along the view and y is minus the
			// camera's vertical offset.
			return cam3D.transform.InverseTransformPoint(focusPosition);
		}

		/// <summary>
		/// Pass in your own rotation and uses zoom and local.y position to calculuate local.z depth
		/// </summary>
		/// <param name="value"></param>
		public void SetCameraRotation(Quaternion value)
		{
			// The local y is read before rotating so the vertical offset survives. The distance is
			// rebuilt from zoom, which is also how zoom changes reach the camera.
			Vector3 localPosition = GetCameraLocalPosition();

			cam3D.transform.rotation = value;

			//set position
			cam3D.transform.position = GetCameraPositionByRotation(cam3D.transform.rotation, zoom, localPosition.y);
		}

		public void PostCameraAnimationReset()
		{
			//get distance
			float distance = Mathf.Abs(GetCameraLocalPosition().z);
			// Infers zoom from the camera's current distance so the next rebuild keeps it: a
			// default distance of 4 and a current distance of 2 give zoom 2.
			zoom = defaultCameraDistance / distance;

			SetCameraRotation(cam3D.transform.rotation);
		}

		public void SetPointerTargets(Button[] _pointerTargets)
		{
			//check if any of the buttons are the button and if it already exists return
			bool addButton = true;
			// The single button is appended unless the given array already contains it; a null
			// array yields just the button.
			if (_pointerTargets != null && button != null)
			{
				for (int i = 0; i < _pointerTargets.Length; i++)
				{
					if (_pointerTargets[i] == button)
					{
						addButton = false;
						break;
					}
				}
			}

			int count = 0;
			if (_pointerTargets != null)
			{
				count = _pointerTargets.Length;
			}
			if (addButton)
			{
				count++;
			} 
			if (count <= 0)
			{
				return;
			}
			//allocate new array
			pointerTargets = new Button[count];
			if (_pointerTargets != null)
			{
				for (int i = 0; i < _pointerTargets.Length; i++)
				{
					pointerTargets[i] = _pointerTargets[i];
				}
			}
			if (addButton)
			{
				pointerTargets[pointerTargets.Length - 1] = button;
			}

			//set downtarget functions
			for (int i = 0; i < pointerTargets.Length; i++)
			{
				// Each live target is told to call OnPointerTargetDown on this object with its own
				// index as a string.
				if (pointerTargets[i])
				{
					pointerTargets[i].downTarget = this.gameObject;
					pointerTargets[i].downFunction = "OnPointerTargetDown";
					pointerTargets[i].downArgument = i.ToString();
				}
			}
		}

		public void OnPointerTargetDown(string value)
		{
			// The first target pressed wins; further presses are ignored while a finger is held.
			if (HasPointer())
			{
				return;
			}
			//get value and get button
			int index = int.Parse(value);
			Pointer pointer = Input.GetPointerByTargetTransform(pointerTargets[index].transform);
			if (pointer == null)
			{
				return;
			}

			SetPointerId(pointer.fingerId);
		}

		public void SetPointerId(int value)
		{
			pointerId = value;
		}

		public bool HasPointer()
		{
			return pointerId > -2;
		}

		private void OnDragUnlocked()
		{
			ReleasePointerTargets();
			if (dragUnlockCallbackTarget != null && dragUnlockCallbackFunction != null && dragUnlockCallbackFunction.Length > 0)
			{
				// DontRequireReceiver means a missing method on the target raises no error.
				dragUnlockCallbackTarget.SendMessage(dragUnlockCallbackFunction, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void ReleasePointerTargets()
		{
			//release
			for (int i = 0; i < pointerTargets.Length; i++)
			{
				if (pointerTargets[i] == null)
				{
					continue;
				}
				Pointer pointer = Input.GetPointerByTargetTransform(pointerTargets[i].transform);
				if (pointer == null)
				{
					continue;
				}

				Input.ReleasePointerTargetByTargetTransform(pointerTargets[i].transform);
				break;
			}
		}

		public void Release()
		{
			// Leaves panVelocity untouched so inertia carries on; Disable clears it separately.
			panning = false;
			zooming = false;
			isDragLocked = true;
			SetPointerId(-2);
		}

		/// <summary>
		/// Sets the callback for when the drag event unlocks and records input
		/// </summary>
		/// <param name="callbackTarget"></param>
		/// <param name="callbackFunction"></param>
		public void SetDragUnlockCallback(GameObject callbackTarget, string callbackFunction)
		{
			dragUnlockCallbackTarget = callbackTarget;
			dragUnlockCallbackFunction = callbackFunction;
		}

		//getters setters
		/// <summary>
		/// Gets the state if the user is panning the camera
		/// </summary>
		/// <returns></returns>
		public bool IsPanning()
		{
			return panning;
		}

		/// <summary>
		/// Gets the state if the user is zooming with the camera
		/// </summary>
		/// <returns></returns>
		public bool IsZooming()
		{
			return zooming;
		}

		/// <summary>
		/// Gets the state if the user is dragging the camera
		/// </summary>
		/// <returns></returns>
		public bool IsDragLocked()
		{
			return isDragLocked;
		}

		public Camera GetCamera()
		{
			return cam3D;
		}

		public Vector3 GetCameraPositionByRotation(Quaternion rotation, float _zoom = 1, float localPositionY = 0)
		{
			// The camera sits defaultCameraDistance / zoom behind the focus along the rotation's
			// forward axis, shifted along its up axis by minus localPositionY. A default distance
			// of 4 at zoom 2 puts it 2 units back; zoom below 0.0001 puts it at distance 0.
			Vector3 localPosition = new Vector3(0, localPositionY, defaultCameraDistance);
			if (_zoom >= 0.0001f)
			{
				localPosition.z *= 1 / _zoom;
			} else
			{
				localPosition.z = 0;
			}
			return (focusPosition - (rotation * Vector3.forward) * localPosition.z) - (rotation * Vector3.up) * localPosition.y;
		}

		public Quaternion GetCameraRotation()
		{
			return cam3D.transform.rotation;
		}

		public Vector3 GetFocusPosition()
		{
			// The point on the focus axis at the camera's current vertical offset.
			return focusPosition + -cam3D.transform.up * GetCameraLocalPosition().y;
		}

		public void SetZoom(float value)
		{
			// Not clamped; it takes effect at the next SetCameraRotation, which Pan calls every
			// frame.
			zoom = value;
		}

		public float GetZoom(bool bClamp)
		{
			if (bClamp)
			{
				// Clamps only to the soft range, so a value between the soft range and the stops
				// is reported at the soft limit.
				return Mathf.Clamp(zoom, minZoom, maxZoom);
			}
			else
			{
				return zoom;
			}
		}

		public Button GetButton()
		{
			return button;
		}
		//getters setters ends here.

		public void Enable()
		{
			enabled = true;
		}

		public void Disable()
		{
			enabled = false;
			// Clears inertia as well as the drag state, so the camera does not drift after being
			// re-enabled.
			panVelocity = Vector2.zero;
			Release();
		}
	}
}
