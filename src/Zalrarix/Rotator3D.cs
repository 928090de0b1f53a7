/*
 * Turns pointer drags, pinches, mouse-button pinches and the scroll wheel into rotation and zoom
 * of either this object or a camera that orbits focusPosition. Each Update runs Zoom before Pan,
 * so Pan sees this frame's zooming flag and suppresses dragging during a pinch. Input comes from
 * registered pointer targets, which claim a pointer id through OnPointerTargetDown, or from a
 * single button, or from the whole screen. Pan turns per-frame pointer deltas into panVelocity,
 * keeps the last three samples to fling on release, and decays the fling with friction. In camera
 * mode the camera sits at defaultCameraDistance / zoom from focusPosition, optionally on an
 * ellipse, and its pitch is kept in degreesClampedAxisX with rubber-band limits.
 */
using UnityEngine;

using Zalrarix;
using Zalrarix.UI;

namespace Zalrarix {
    /// <summary>
    /// Init must run, from Awake or by hand, before an Object target can rotate, because it sets
    /// obj; Update does nothing until cam is assigned.
    /// </summary>
    public class Rotator3D: MonoBehaviour {
        /// <summary>
        /// With None, input is still tracked and velocities still change, but neither the object
        /// nor the camera is moved or scaled.
        /// </summary>
        public RotationTarget rotationTarget = RotationTarget.None;
        public Camera cam;

        /// <summary>
        /// When false, Pan treats any input as absent.
        /// </summary>
        private bool enablePan = true;

        /// <summary>
        /// Scale a pixel delta, after resolution normalisation, into degrees of rotation per frame
        /// while dragging.
        /// </summary>
        public float panVelocityDragMultiplierX = 0.125f;
        public float panVelocityDragMultiplierY = 0.125f;

        /// <summary>
        /// Rate for the Lerp that decays panVelocity toward zero once the drag ends.
        /// </summary>
        public float panVelocityFrictionLerp = 4f;

        public bool bRotateAroundAxisX = true;
        public bool bRotateAroundAxisY = true;

        [HideInInspector]
        public Quaternion defaultInputRotation = Quaternion.identity;

        public bool manualPanStart = false;

        /// <summary>
        /// When true, any pan velocity is cleared on frames where a pinch is active.
        /// </summary>
        bool zeroPanVelocityOnZoom = false;

        public bool enableZoom = true;

        Transform obj;

        /// <summary>
        /// Camera rotation captured on each panning frame; the Object target rotates around this
        /// rotation's right and up axes.
        /// </summary>
        Quaternion focusRotation = Quaternion.identity;

        [HideInInspector]
        public Vector3 focusPosition = Vector3.zero;

        bool panning = false;
        /// <summary>
        /// Stays true until the pointer moves past the deadzone from where it started; while
        /// locked, no rotation is applied and no fling happens on release.
        /// </summary>
        bool isDragLocked = true;

        Vector2 touchPosition = Vector2.zero;

        Vector2 touchPositionPrevious = Vector2.zero;
        Vector2 touchPositionStart = Vector2.zero;
        Vector2 panVelocity = Vector2.zero;
        /// <summary>
        /// The last three per-frame pan velocities, oldest first, averaged on release to get the
        /// fling speed.
        /// </summary>
        Vector2[] panDistances = new Vector2[3];
        int panDistancesIndex = 0;

        Vector3 defaultScale = Vector3.one;

        /// <summary>
        /// Additive zoom factor: an Object target is scaled by it, and the camera distance is
        /// divided by it.
        /// </summary>
        float zoom = 1f;

        bool zooming = false;

        /// <summary>
        /// Lerp rate that pulls zoom back inside [minZoom, maxZoom] once no pinch is active.
        /// </summary>
        float bounceVelocity = 6f;

        /// <summary>
        /// Half the distance between the two pinch points on the previous frame.
        /// </summary>
        float previousPinchDistance = 0f;

        int fingerId1 = 0;
        int fingerId2 = 0;

        /// <summary>
        /// Name of the input axis read each frame for the scroll wheel.
        /// </summary>
        string strMouseScrollwheel = "Mouse ScrollWheel";

        [HideInInspector]
        public float defaultCameraDistance = 0f;

        GameObject dragUnlockCallbackTarget;
        string dragUnlockCallbackFunction;

        public Button button;
        Button[] pointerTargets = new Button[0];

        /// <summary>
        /// -2 means no pointer is held; any larger value, including -1, counts as held.
        /// </summary>
        int pointerId = -2;

        [HideInInspector]
        public bool bRotateClampedAroundAxisX = false;
        [HideInInspector]
        public bool bInputRotateClampedAroundAxisX = false;
        [HideInInspector]
        public float degreesClampedAxisX = 0f;
        [HideInInspector]
        public float minDegreesClampedAxisX = 0f;
        [HideInInspector]
        public float maxDegreesClampedAxisX = 0f;
        [HideInInspector]
        public float defaultDegreesClampedAxisX = 0f;
        [HideInInspector]
        public float minDegreesCapClampedAxisX = 90f;
        [HideInInspector]
        public float maxDegreesCapClampedAxisX = 90f;
        [HideInInspector]
        public bool bMultiplyEllipseByZoom = false;
        [HideInInspector]
        public bool bUseEllipse = true;
        [HideInInspector]
        public float ellipse = 1f;
        [HideInInspector]
        public bool bPerpendicularAxisInput = false;
        [HideInInspector]
        public bool bReverseAxisInputX = false;
        [HideInInspector]
        public bool bReverseAxisInputY = false;
        [HideInInspector]
        public float deadzoneScale = 1f;

        [HideInInspector]
        public bool bEnableInput = true;

        [HideInInspector]
        public float minZoom = 1f;
        [HideInInspector]
        public float maxZoom = 2f;
        [HideInInspector]
        public float minZoomStop = 0.5f;
        [HideInInspector]
        public float maxZoomStop = 2.5f;

        public bool bInitOnAwake = true;

        public void Awake() {
            if(bInitOnAwake)
            {
                Init();
            }
        }

        public void Init() {
            // focusPosition is set before SetCamera because SetCamera measures
            // defaultCameraDistance from it.
            obj = transform;
			
			defaultScale = transform.localScale;

			focusPosition = obj.transform.position;

			if(button != null) {
                SetPointerTargets(new Button[0]); // register the default button as a pointer target
			}

			if(cam != null) {
				SetCamera(cam);
			}
		}

        /// <summary>
        /// Drops a held pointer as soon as input is disabled, so a later re-enable does not resume
        /// an old drag.
        /// </summary>
        public void Update() {
            if(cam == null) {
                return;
            }
			
			if(HasPointer()) {
				if(!bEnableInput || !Input.ArePointersEnabled()) {
                    SetPointerId(-2);
				}
			}

			Zoom();
			Pan();
        }

        public void OnEnable() {
        }

        public void OnDisable() {
        }

        /// <summary>
        /// Picks the input source, starts or continues a drag, builds panVelocity, applies the
        /// pitch limits, then rotates the object or camera.
        /// </summary>
        void Pan() {
            bool bPanIsInputting = false;
            Pointer pointer = null;

            // get input from 3D object
            if(pointerTargets.Length > 0) {
                // A pointer exists only after OnPointerTargetDown claimed one; if Input no longer
                // knows that finger, the claim is dropped.
                if(HasPointer()) {
                    pointer = Input.GetPointerByFingerId(pointerId);
                    bPanIsInputting = pointer != null;
                    
                    if(!bPanIsInputting) {
                        SetPointerId(-2);
                    }
                }
            }

            // get input from 2D object
            else if(button != null) {
				// pointer may stay null here while GetPressing still reports a press; the position
				// then falls back to touch or mouse.
				pointer = Input.GetPointerByTargetTransform(button.transform);
				bPanIsInputting = button.GetPressing();
			}
            
            // get input from screen
            else {
                // Mouse button 0 counts only when there are no touches, and exactly one touch is
                // needed, so a two-finger touch never pans.
                bPanIsInputting = (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.touchCount == 0) || UnityEngine.Input.touchCount == 1;
            }

            if(bPanIsInputting) {
                // A pinch in progress blocks panning.
                if(!enablePan ||
                    zooming ||
                    !bEnableInput || !Input.ArePointersEnabled()) {
                    bPanIsInputting = false;
                }
            }

			if(bPanIsInputting) {
                // A new drag starts on the first frame of input or when the held pointer reports
                // Down again: the start point, velocity and sample history are reset and the drag
                // is relocked.
                if(!panning || (pointer != null && pointer.state == Pointer.State.Down)) {
                    if(pointer != null) {
    					touchPosition = pointer.position;
    				}
    				else if(UnityEngine.Input.touchCount > 0) {
                        touchPosition = UnityEngine.Input.GetTouch(0).position;
                    }
                    else {
    					touchPosition = UnityEngine.Input.mousePosition;
                    }

                    touchPositionStart = touchPosition;

                    panVelocity = Vector2.zero;
                
                    panning = true;

                    isDragLocked = true;

                    panDistancesIndex = 0;
                }
			}
			else {
				panning = false;
			}

			if(panning) {
				// Keeps last frame's position so the delta below is per frame.
				touchPositionPrevious = touchPosition;

				if(pointer != null) {
					touchPosition = pointer.position;
				}
				else if(UnityEngine.Input.touchCount > 0) {
                    touchPosition = UnityEngine.Input.GetTouch(0).position;
                }
                else {
					touchPosition = UnityEngine.Input.mousePosition;
                }

                // Half the shorter screen side, e.g. 540 on a 1920x1080 screen.
                float deviceAspect = 0f;

                if(UnityEngine.Screen.width >= UnityEngine.Screen.height) {
                    deviceAspect = UnityEngine.Screen.height * 0.5f;
                }
                else {
                    deviceAspect = UnityEngine.Screen.width * 0.5f;
                }

                float defaultAspect = 0f;

                // Same measure for the reference size; aspectMulti = defaultAspect / deviceAspect
                // makes drags resolution independent: with 360 over 540, a 90 px move counts as
                // 60.
                if(Screen.defaultSize.x >= Screen.defaultSize.y) {
                    defaultAspect = Screen.defaultSize.y * 0.5f;
                }
                else {
                    defaultAspect = Screen.defaultSize.x * 0.5f;
                }

                if(isDragLocked) {
                    Vector2 touchDelta = touchPosition - touchPositionStart;
                    // The deadzone is 1/45 of half the shorter side: 540 / 45 = 12 px from the
                    // start point.
                    float deadzone = (1f / 45f) * deviceAspect;
                    if(touchDelta.magnitude >= deadzone) {
                        isDragLocked = false;
                        OnDragUnlocked();
                    }
				}

                float aspectMulti = defaultAspect / deviceAspect;

                if(bPerpendicularAxisInput) {
                    panVelocity.y = (touchPosition.x - touchPositionPrevious.x) * aspectMulti * panVelocityDragMultiplierX;
                    panVelocity.x = (touchPosition.y - touchPositionPrevious.y) * aspectMulti * panVelocityDragMultiplierY;
                }
                else {
                    panVelocity.x = (touchPosition.x - touchPositionPrevious.x) * aspectMulti * panVelocityDragMultiplierX;
                    panVelocity.y = (touchPosition.y - touchPositionPrevious.y) * aspectMulti * panVelocityDragMultiplierY;
                }

                if(bReverseAxisInputX) {
                    panVelocity.x *= -1f;
                }
                if(bReverseAxisInputY) {
                    panVelocity.y *= -1f;
                }

                // Samples fill indices 0, 1, 2 and the counter reaches 3; on the fourth frame the
                // counter would pass the array length, so it stays at 3, entries shift left by
                // one, and the newest sample goes into index 2.
                int panDistancesIndex_Local = panDistancesIndex;
                panDistancesIndex++;

                if(panDistancesIndex > panDistances.Length) {
                    panDistancesIndex = panDistances.Length;
                    panDistancesIndex_Local = panDistances.Length - 1;
                    for(int i = 0; i < panDistancesIndex_Local; ++i) {
                        panDistances[i] = panDistances[i + 1];
                    }
                }

                panDistances[panDistancesIndex_Local] = panVelocity;

                // store the rotation in case the camera is moved rotated by an outside component
                focusRotation = cam.transform.rotation;
			}
			else {
					// Release: only an unlocked drag flings. Averaged samples are degrees per
					// frame, so multiplying by frames per second (targetFrameRate if set, else 1 /
					// unscaledDeltaTime) gives degrees per second, e.g. 2 per frame at 60 fps
					// gives 120.
					if(!isDragLocked) {
                        Vector2 panVelocity_Local = new Vector2();
                        int panDistancesIndex_Local = panDistancesIndex;
                        if(panDistancesIndex_Local < 0) {
                            panDistancesIndex_Local = 0;
                        }
                        for(int i = panDistancesIndex_Local - 1; i >= 0; --i) {
                            panVelocity_Local += panDistances[i];
                        }
                        if(panDistancesIndex_Local > 0) {
                            panVelocity_Local /= (float)panDistancesIndex_Local;
                        }
                        panVelocity = panVelocity_Local * (Application.targetFrameRate > 0 ? (float)Application.targetFrameRate : 1f / Time.unscaledDeltaTime);
                        isDragLocked = true;

                        panDistancesIndex = 0;
                    }
			}

            if(zeroPanVelocityOnZoom) {
                if(zooming) {
                    panVelocity = Vector2.zero;
                }
            }

            // While dragging, panVelocity is already degrees per frame and is applied as is (or
            // zero while locked); after release it is a per-second speed scaled by deltaTime.
            Vector2 panVelocity_Time = panVelocity;

            if(panning) {
                if(isDragLocked) {
                    panVelocity_Time = Vector2.zero;
                }
            }
            else {
			    panVelocity_Time *= Time.deltaTime;
                // At 60 fps t is about 0.067, so the speed keeps about 93% each frame.
                panVelocity = Vector2.Lerp(panVelocity, Vector2.zero, Time.deltaTime * panVelocityFrictionLerp);
            }

            if(bRotateClampedAroundAxisX) {
                // Positive y input lowers pitch.
                float changeDegreesClampedAxisX = -panVelocity_Time.y;
                
                bool bDegreesClampedAxisXCapped = false;
                
                float degreesClampedAxisX_Difference = 0f;
                
                float degreesClampedAxisXCap = 90f;
                
                // Moving further past a limit meets resistance: the change is scaled by 1 -
                // overshoot / cap. With min -30, cap 90 and pitch -75, overshoot 45 gives ratio
                // 0.5, so the change and the vertical speed are halved; a cap of zero or less
                // blocks movement entirely.
                if(changeDegreesClampedAxisX < 0f && degreesClampedAxisX < minDegreesClampedAxisX) {
                    bDegreesClampedAxisXCapped = true;
                    degreesClampedAxisX_Difference = minDegreesClampedAxisX - degreesClampedAxisX;
                    degreesClampedAxisXCap = minDegreesCapClampedAxisX;
                }
                else if(changeDegreesClampedAxisX > 0f && degreesClampedAxisX > maxDegreesClampedAxisX) {
                    bDegreesClampedAxisXCapped = true;
                    degreesClampedAxisX_Difference = maxDegreesClampedAxisX - degreesClampedAxisX;
                    degreesClampedAxisXCap = maxDegreesCapClampedAxisX;
                }

                if(bDegreesClampedAxisXCapped) {
                    if(degreesClampedAxisXCap > 0f) {
                        float degreesClampedAxisXCapRatio = Mathf.Clamp(Mathf.Abs(degreesClampedAxisX_Difference) / degreesClampedAxisXCap, 0f, 1f);
                        float degreesClampedAxisXCapRatioInverse = 1f - degreesClampedAxisXCapRatio;
                        changeDegreesClampedAxisX *= degreesClampedAxisXCapRatioInverse;
                        panVelocity.y *= degreesClampedAxisXCapRatioInverse;
                    }
                    else {
                        changeDegreesClampedAxisX = 0f;
                        panVelocity.y = 0f;
                    }
                }

                if(bInputRotateClampedAroundAxisX) {
                    degreesClampedAxisX += changeDegreesClampedAxisX;
                }

                // Hard limits are min - minCap and max + maxCap; the vertical speed is cleared
                // only when resistance applied this frame.
                if(degreesClampedAxisX < minDegreesClampedAxisX - minDegreesCapClampedAxisX) {
                    degreesClampedAxisX = minDegreesClampedAxisX - minDegreesCapClampedAxisX;

                    if(bDegreesClampedAxisXCapped) {
                        panVelocity.y = 0f;
                    }
                }
                if(degreesClampedAxisX > maxDegreesClampedAxisX + maxDegreesCapClampedAxisX) {
                    degreesClampedAxisX = maxDegreesClampedAxisX + maxDegreesCapClampedAxisX;

                    if(bDegreesClampedAxisXCapped) {
                        panVelocity.y = 0f;
                    }
                }

                // spring back if not panning
                if(!panning) {
                    // Each frame closes 8 * deltaTime of the remaining gap, about 13% at 60 fps.
                    float springBackLerp = 8f;
                    if(degreesClampedAxisX < minDegreesClampedAxisX) {
                        degreesClampedAxisX = Mathf.Lerp(degreesClampedAxisX, minDegreesClampedAxisX, springBackLerp * Time.deltaTime);
                    }
                    if(degreesClampedAxisX > maxDegreesClampedAxisX) {
                        degreesClampedAxisX = Mathf.Lerp(degreesClampedAxisX, maxDegreesClampedAxisX, springBackLerp * Time.deltaTime);
                    }
                }
            }

			if(rotationTarget == RotationTarget.Object) {
				Quaternion rotation = obj.transform.rotation;
				// R * AngleAxis(a, R^-1 * focusRotation * v) equals AngleAxis(a, focusRotation *
				// v) * R, so the object turns around the camera's world right and up axes and
				// drags follow the screen.
				Quaternion rotationDifference = Quaternion.Inverse(rotation) * focusRotation;
				if(bRotateAroundAxisX) {
					rotation = rotation * Quaternion.AngleAxis(panVelocity_Time.y, rotationDifference * Vector3.right);
				}
				if(bRotateAroundAxisY) {
					rotation = rotation * Quaternion.AngleAxis(-panVelocity_Time.x, rotationDifference * Vector3.up);
				}
				obj.transform.rotation = rotation;
			}

			if(rotationTarget == RotationTarget.Camera) {
                // Starts from the rotation without pitch; SetCameraRotation with true adds the
                // stored pitch back.
                Quaternion rotation = GetCameraRotationNoDegreesClamped();
                if(bRotateAroundAxisX) {
					rotation = rotation * Quaternion.AngleAxis(-panVelocity_Time.y, Vector3.right);
				}
				if(bRotateAroundAxisY) {
					rotation = rotation * Quaternion.AngleAxis(panVelocity_Time.x, Vector3.up);
				}
                SetCameraRotation(rotation, true);
			}
		}

        /// <summary>
        /// Appends the pitch, then defaultInputRotation, then places the camera at the unclamped
        /// zoom distance. The rotation must be assigned first because the ellipse step reads the
        /// pitch back from the camera's new forward.
        /// </summary>
        public void SetCameraRotation(Quaternion rotation, bool bApplyDegreesClampedAxisX = false) {
            if(bRotateClampedAroundAxisX && bApplyDegreesClampedAxisX) {
                rotation *= Quaternion.AngleAxis(degreesClampedAxisX, Vector3.right);
            }
            rotation *= defaultInputRotation;
			
            cam.transform.rotation = rotation;
            cam.transform.position = GetCameraPositionByRotation(rotation, false, GetCameraDistanceNoEllipse(false));
        }

		/// <summary>
		/// Detects a two-pointer pinch or a both-mouse-buttons pinch, turns it into zoom changes
		/// with soft and hard limits, or, with no pinch, springs zoom back and applies the scroll
		/// wheel.
		/// </summary>
		void Zoom() {
            if(!enableZoom) {
                zooming = false;
                return;
            }

			// Once a touch pinch has started, it continues on later frames without choosing
			// fingers again, as long as both tracked fingers are still present.
			bool zooming_Last = zooming;
			zooming = false;

            Vector3 mousePosition = Vector3.zero;
            Vector3 mousePositionSecond = Vector3.zero;

			if(bEnableInput && Input.ArePointersEnabled()) {
				if(UnityEngine.Input.touchCount > 0) {
					bool bCanZoom = zooming_Last;
					if(!bCanZoom) {
						// With targets or a button, the first finger must be the one on the
						// target, and the second must be a newly pressed pointer inside the
						// camera's viewport.
						if(button != null || pointerTargets.Length > 0) {
							if(pointerTargets.Length != 0) {
								if(HasPointer()) {
									fingerId1 = pointerId;
									bCanZoom = true;
								}
							}
							else if(button.GetPressing()) {
								fingerId1 = Input.GetPointerByTargetTransform(button.transform).fingerId;
								bCanZoom = true;
							}

                            if(bCanZoom) {
								bCanZoom = false;

                                for(int i = 0; i < Input.pointerCount; ++i) {
									Pointer pointer = Input.GetPointerByIndex(i);

									if(pointer.fingerId != fingerId1) {
                                        if(pointer.state == Pointer.State.Down) {
        									float screenWidth = UnityEngine.Screen.width;
        									float screenHeight = UnityEngine.Screen.height;

        									// cam.rect is normalised; e.g. x 0.5 and width 0.5 on
        									// a 1920 px wide screen gives 960 to 1920.
        									float cameraX = screenWidth * cam.rect.x;
        									float cameraY = screenHeight * cam.rect.y;
        									float cameraXMax = cameraX + screenWidth * cam.rect.width;
        									float cameraYMax = cameraY + screenHeight * cam.rect.height;

        									if(pointer.position.x >= cameraX && pointer.position.x <= cameraXMax &&
        										pointer.position.y >= cameraY && pointer.position.y <= cameraYMax) {
        										fingerId2 = pointer.fingerId;
        										bCanZoom = true;

        										break;
        									}
                                        }
									}
								}
							}
						}
						else if(UnityEngine.Input.touchCount > 1) {
							// In screen mode, the first two touches are used directly.
							fingerId1 = UnityEngine.Input.GetTouch(0).fingerId;
							fingerId2 = UnityEngine.Input.GetTouch(1).fingerId;

							bCanZoom = true;
						}
					}

					if(bCanZoom) {
						int pointers = 0;

						for(int i = 0; i < Input.pointerCount; ++i) {
							Pointer pointer = Input.GetPointerByIndex(i);

							if(pointer.fingerId == fingerId1) {
								mousePosition = pointer.position;
								pointers++;
							}
							if(pointer.fingerId == fingerId2) {
								mousePositionSecond = pointer.position;
								pointers++;
							}
						}

						// Both tracked fingers must be found; if one lifts, the pinch ends this
						// frame.
						if(pointers == 2) {
							zooming = true;
						}
					}
				}
				else if(UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.GetMouseButton(1)) {
					bool bCanZoom = false;

					if(button != null || pointerTargets.Length > 0) {
						if(pointerTargets.Length > 0) {
							if(HasPointer()) {
								bCanZoom = true;
							}
						}
						else if(button.GetPressing()) {
							bCanZoom = true;
						}
					}
					else {
						bCanZoom = true;
					}

					if(bCanZoom) {
						mousePosition = UnityEngine.Input.mousePosition;

                        float screenWidth = UnityEngine.Screen.width;
						float screenHeight = UnityEngine.Screen.height;
						// Simulated pinch: the second point is the cursor mirrored through the
						// viewport centre, so after halving, the pinch distance equals the
						// cursor's distance from the centre.
						mousePositionSecond = new Vector2(screenWidth * cam.rect.x + screenWidth * cam.rect.width * 0.5f, screenHeight * cam.rect.y + screenHeight * cam.rect.height * 0.5f);

						mousePositionSecond.x += mousePositionSecond.x - mousePosition.x;
						mousePositionSecond.y += mousePositionSecond.y - mousePosition.y;

						zooming = true;
					}
				}
			}

			if(!zooming) {
                // Springs back toward the soft range, while the scroll wheel can only move zoom
                // inside that range.
                float zoomBounce = zoom;
                if(zoom < minZoom) {
                    zoomBounce = minZoom;
                }
                if(zoom > maxZoom) {
                    zoomBounce = maxZoom;
                }
				zoom = Mathf.Lerp(zoom, zoomBounce, Time.deltaTime * bounceVelocity);
				
				float mouseAxis = UnityEngine.Input.GetAxis(strMouseScrollwheel);
				// Wheel values of 0.0999 or less in size are ignored.
				if(bEnableInput && Mathf.Abs(mouseAxis) > 0.0999f) {
					// If a click occurred, check to see if it was within the camera view. If it was, override the zoom values
					float screenWidth = UnityEngine.Screen.width;
					float screenHeight = UnityEngine.Screen.height;
					
					float cameraX = screenWidth * cam.rect.x; //Note that when camera rect is X,Y - 0,0 then the camera starts in the bottom left corner of the screen.
					float cameraY = screenHeight * cam.rect.y;
					float cameraXMax = cameraX + screenWidth * cam.rect.width;
					float cameraYMax = cameraY + screenHeight * cam.rect.height;
					
					if(UnityEngine.Input.mousePosition.x >= cameraX && UnityEngine.Input.mousePosition.x <= cameraXMax && UnityEngine.Input.mousePosition.y >= cameraY && UnityEngine.Input.mousePosition.y <= cameraYMax) {
						zoom += mouseAxis * 1.0f;

                        if(zoom < minZoom) {
                            zoom = minZoom;
                        }
                        if(zoom > maxZoom) {
                            zoom = maxZoom;
                        }
					}
				}

                if(zoom < minZoomStop) {
                    zoom = minZoomStop;
                }
                if(zoom > maxZoomStop) {
                    zoom = maxZoomStop;
                }
				
				RenderZoom();
			}
			else {
				// Halved, so the same finger movement gives half the ratio change.
				float pinchDistance = Vector2.Distance(mousePosition, mousePositionSecond) * 0.5f;
				
				// On the first pinch frame the baseline is set so zoom does not jump, and any
				// pointer target hold is released.
				if(!zooming_Last) {
					previousPinchDistance = pinchDistance;

					ReleasePointerTargets();
				}
				
				// zoom changes by ratio - 1, additively: half-distance going from 100 to 110 adds
				// 0.1.
				float pinchDifference = 1f;
				if(previousPinchDistance > 0.0001f) {
					pinchDifference = pinchDistance / previousPinchDistance;
				}
				previousPinchDistance = pinchDistance;

                float zoomDifference = 1f;
                zoomDifference = 1f - pinchDifference;
                zoom -= zoomDifference;

                // bounce back
                if((zoom < minZoom && zoomDifference > 0f) || (zoom > maxZoom && zoomDifference < 0f)) {
                    zoom += zoomDifference;
                    zoomDifference *= 0.25f;

                    // allow the outer stop distance to get a lesser multiplier, if the minZoom and maxZoom are different values
                    // Most games will want the maxZoomStop equal to maxZoom since these are the defaults in the inspector.
                    // If the user wants, they can move one of these farther out than the other.
                    if(zoom < minZoom && minZoomStop < minZoom) {
                        float difference = Mathf.Abs(minZoom - minZoomStop);
                        if(difference > 0.0001f) {
                            float zoomDifference2 = Mathf.Abs(minZoom - zoom);
                            zoomDifference *= 1f - Mathf.Clamp(zoomDifference2 / difference, 0f, 1f);
                        }
                    }
                    if(zoom > maxZoom && maxZoomStop > maxZoom) {
                        float difference = Mathf.Abs(maxZoom - maxZoomStop);
                        if(difference > 0.0001f) {
                            float zoomDifference2 = Mathf.Abs(maxZoom - zoom);
                            zoomDifference *= 1f - Mathf.Clamp(zoomDifference2 / difference, 0f, 1f);
                        }
                    }

                    zoom -= zoomDifference;
                }

                if(zoom < minZoomStop) {
                    zoom = minZoomStop;
                }
                if(zoom > maxZoomStop) {
                    zoom = maxZoomStop;
                }

				RenderZoom();
			}
		}

		/// <summary>
		/// Only an Object target is scaled; a Camera target picks up zoom through its distance when
		/// Pan calls SetCameraRotation later in the same Update.
		/// </summary>
		void RenderZoom() {
			if (rotationTarget == RotationTarget.Object) {
				transform.localScale = defaultScale * zoom;
			}
		}

		/// <summary>
		/// With DontRequireReceiver, a callback target without the named method does not raise an
		/// error.
		/// </summary>
		void OnDragUnlocked() {
			ReleasePointerTargets();

			if(dragUnlockCallbackTarget != null && dragUnlockCallbackFunction != null && dragUnlockCallbackFunction.Length > 0) {
				dragUnlockCallbackTarget.SendMessage (dragUnlockCallbackFunction, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Releases only the first target that Input reports as holding a pointer.
		/// </summary>
		void ReleasePointerTargets() {
			for(int i = 0; i < pointerTargets.Length; ++i) {
				if (pointerTargets [i] == null) {
					continue;
				}
				if(Input.GetPointerByTargetTransform(pointerTargets[i].transform) != null) {
					Input.ReleasePointerTargetByTargetTransform(pointerTargets[i].transform);
					break;
				}
			}
		}
        
		/// <summary>
		/// Ends the drag without a fling, since isDragLocked is set back to true.
		/// </summary>
		public void Release() {
			panning = false;
			zooming = false;
			
			isDragLocked = true;

            SetPointerId(-2);
		}

		public void SetDragUnlockCallback(GameObject callbackTarget, string callbackFunction) {
			dragUnlockCallbackTarget = callbackTarget;
			dragUnlockCallbackFunction = callbackFunction;
		}

		/// <summary>
		/// Strips defaultInputRotation because SetCameraRotation appends it again, and passes false
		/// so no pitch is added; the net rotation is kept and only the position moves to the zoom
		/// distance.
		/// </summary>
		public void SetCamera(Camera c, bool bCalculateDefaultCameraDistance = true) {
			cam = c;
			
			if(bCalculateDefaultCameraDistance) {
				defaultCameraDistance = Vector3.Distance(cam.transform.position, focusPosition);
			}
			
            Quaternion rotation = cam.transform.rotation * Quaternion.Inverse(defaultInputRotation);
            SetCameraRotation(rotation, false);
		}
		
		/// <summary>
		/// With bReset, the camera is placed by its current rotation, then pitch and zoom are read
		/// back from where it ends up.
		/// </summary>
		public void SetFocusPosition(Vector3 value, bool bReset = false) {
			focusPosition = value;
			
			// bReset option sets the camera's position and scale back to defaults
			if(cam != null && bReset) {
				SetCamera(cam, false);
			}

            if(bReset) {
                PostCameraAnimationReset(true); // this refreshes the zoom according to the post-animation set position. necessary for positoin and rotation animations
            }
            
		}
		
		public Camera GetCamera() {
			return cam;
		}
		
		public Vector2 GetPanVelocity() {
			return panVelocity;
		}

		public void MultiplyPanVelocity(float x, float y) {
			panVelocity = new Vector2(panVelocity.x * x, panVelocity.y * y);
		}

        public bool IsPanning() {
            return panning;
        }

        public bool IsZooming() {
            return zooming;
        }

        public bool IsDragLocked() {
            return isDragLocked;
        }

        public void Enable() {
			enabled = true;
		}
		
		/// <summary>
		/// Clearing the velocity keeps a fling from resuming when the component is enabled again.
		/// </summary>
		public void Disable() {
			enabled = false;

            panVelocity = Vector2.zero;

			Release();
		}

        // positions and rotations don't call Update() in time to apply most values, and this should be called afterwards in those cases
        public void PostCameraAnimationReset(bool bCalculateZoom = true) {
            degreesClampedAxisX = GetCalculatedDegreesClampedAxisX();

            float currentDistance = Vector3.Distance(cam.transform.position, focusPosition);

            if(bCalculateZoom && !bMultiplyEllipseByZoom) {
                float radius = GetRadiusOfEllipseByDegrees(degreesClampedAxisX, defaultCameraDistance, defaultCameraDistance * ellipse);
                zoom = radius / currentDistance;
            }

            SetCameraRotation(GetCameraRotationNoDegreesClamped(), true);
        }

        /// <summary>
        /// FromToRotation turns the rotation's up onto world up, removing pitch while keeping yaw.
        /// </summary>
        public Quaternion GetCameraRotationNoDegreesClamped() {
            if(bRotateClampedAroundAxisX) {
                Quaternion rotationAdjusted = cam.transform.rotation * Quaternion.Inverse(defaultInputRotation);
                return Quaternion.FromToRotation(rotationAdjusted * Vector3.up, Vector3.up) * rotationAdjusted;
            }
            return cam.transform.rotation;
        }

        /// <summary>
        /// Clamps into [min, max], so the result leaves out any rubber-band overshoot.
        /// </summary>
        public Quaternion GetCameraRotation() {
            Quaternion rotation = GetCameraRotationNoDegreesClamped();
            
            if(bRotateClampedAroundAxisX) {
                float degreesClampedAxisX_Clamped = degreesClampedAxisX;
                if(degreesClampedAxisX_Clamped < minDegreesClampedAxisX) {
                    degreesClampedAxisX_Clamped = minDegreesClampedAxisX;
                }
                if(degreesClampedAxisX_Clamped > maxDegreesClampedAxisX) {
                    degreesClampedAxisX_Clamped = maxDegreesClampedAxisX;
                }
                rotation = rotation * Quaternion.AngleAxis(degreesClampedAxisX_Clamped, Vector3.right);
            }

            return rotation;
		}

        /// <summary>
        /// The ellipse is sampled at the camera's current pitch, not at the pitch of the rotation
        /// passed in.
        /// </summary>
        public Vector3 GetCameraPositionByRotation(Quaternion rotation, bool bUseDefaultCameraDistance = true, float distanceNoEllipse = 0f) {
            float distanceUsed = distanceNoEllipse;

            if(bUseDefaultCameraDistance) {
                distanceUsed = defaultCameraDistance;
            }

            if(bUseEllipse) {
                float ellipse_Local = ellipse;

                if(bMultiplyEllipseByZoom) {
                    ellipse_Local *= zoom;
                }

                distanceUsed = GetRadiusOfEllipseByDegrees(GetCalculatedDegreesClampedAxisX(), distanceUsed, distanceUsed * ellipse_Local);
            }
            return focusPosition - rotation * Vector3.forward * distanceUsed;
        }

        /// <summary>
        /// Level gives 0, looking straight down gives 90, and straight up gives -90.
        /// </summary>
        float GetCalculatedDegreesClampedAxisX() {
            return Vector3.Angle(cam.transform.forward, Vector3.up) - 90f;
		}

        /// <summary>
        /// The default button is appended last unless the array already holds it. Each non-null
        /// target gets a down callback whose argument is its index as a string, so a press calls
        /// OnPointerTargetDown with that index.
        /// </summary>
        public void SetPointerTargets(Button[] _pointerTargets) {
            bool includeDefaultButtonTarget = true;
            // if the provided array contains the default button object, then don't include it twice
            if(_pointerTargets != null && button != null) {
                for(int i = 0; i < _pointerTargets.Length; ++i) {
                    if(_pointerTargets[i] == button) {
                        includeDefaultButtonTarget = false;
                        break;
                    }
                }
            }

            int arrayLengthToUse = 0;
            if(_pointerTargets != null) {
                arrayLengthToUse = _pointerTargets.Length;
            }
            if(includeDefaultButtonTarget) {
                arrayLengthToUse += 1;
            }
            if(arrayLengthToUse <= 0) {
                return;
            }

            pointerTargets = new Button[arrayLengthToUse];
            if(_pointerTargets != null) {
                for(int i = 0; i < _pointerTargets.Length; ++i) {
                    pointerTargets[i] = _pointerTargets[i];
                }
            }

            // always add the default target last
            if(includeDefaultButtonTarget) {
                pointerTargets[pointerTargets.Length - 1] = button;
            }
            
            // assigning the new pointer targets as targets that enable this rotator to start being controlled by input
            for(int i = 0; i < pointerTargets.Length; ++i) {
                if(pointerTargets[i]) {
                    pointerTargets[i].downTarget = gameObject;
                    pointerTargets[i].downFunction = "OnPointerTargetDown";
                    pointerTargets[i].downArgument = i.ToString();
                }
            }
        }

        /// <summary>
        /// Ignored while a pointer is already held, so a second press on another target cannot take
        /// over the drag.
        /// </summary>
        public void OnPointerTargetDown(string value) {
            if(HasPointer()) {
                return;
            }
            int index = int.Parse(value);

            Pointer pointer = Input.GetPointerByTargetTransform(pointerTargets[index].transform);
            if(pointer == null) {
                return;
            }

            SetPointerId(pointer.fingerId);
        }

        public void SetPointerId(int value) {
            pointerId = value;
        }

        public bool HasPointer() {
            return pointerId > -2;
        }

        public Vector3 GetFocusPosition() {
            return focusPosition;
        }

        public float GetDefaultCameraDistance() {
            return defaultCameraDistance;
        }

        /// <summary>
        /// e.g. distance 10 at zoom 2 gives 5; a zoom below 0.0001 gives 0.
        /// </summary>
        public float GetCameraDistanceNoEllipse(bool bClampZoom) {
            float distance = defaultCameraDistance;
            float zoom_Local = zoom;
            if(bClampZoom) {
                if(zoom_Local < minZoom) {
                    zoom_Local = minZoom;
                }
                if(zoom_Local > maxZoom) {
                    zoom_Local = maxZoom;
                }
            }

            if(zoom_Local >= 0.0001f) {
                distance *= 1f / zoom_Local;
            }
            else {
                distance = 0f;
            }
            return distance;
        }

        public float GetZoom() {
            return zoom;
        }

        /// <summary>
        /// Only an Object target updates immediately; the camera moves on the next Pan.
        /// </summary>
        public void SetZoom(float value) {
            zoom = value;
            RenderZoom();
        }
        
        public Button GetButton() {
            return button;
        }

        /// <summary>
        /// Polar radius of an ellipse with radius x at 0 degrees and y at 90: xy / sqrt((y cos)^2 +
        /// (x sin)^2). With x 10 and y 5 at 90 degrees, r is 10, giving 5; a zero denominator
        /// returns x.
        /// </summary>
        float GetRadiusOfEllipseByDegrees(float degrees, float x, float y)
        {
            float radians = Mathf.Deg2Rad * degrees;
            float r = Mathf.Sqrt(Mathf.Pow(y * Mathf.Cos(radians), 2) + Mathf.Pow(x * Mathf.Sin(radians), 2));
            if(r == 0f) {
                return x;
            }
            return x * y / r;
        }

        public enum RotationTarget {
			None,
			Object,
			Camera
		}
	}
}
