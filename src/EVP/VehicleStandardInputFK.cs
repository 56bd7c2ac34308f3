/*
 * Turns accelerometer, on-screen touch, keyboard or joystick controls into steering, throttle,
 * brake and handbrake values and writes them to a VehicleController every frame. Update picks a
 * source by GameGlobals.inputMode and gathers raw pedal and steering values. It then clamps the
 * steering, scales throttle by carDamage, and maps the pedals onto throttle and brake, using the
 * vehicle's speed so one pedal can either brake or reverse. The ramp fields and the previous
 * frame's steering persist between frames to build gradual steering. A reset key sets a flag that
 * is acted on only after the inputs are written.
 */
using UnityEngine;

namespace EVP
{
    /// <summary>
    /// Handles vehicle input through standard control schemes.
    /// </summary>
    public class VehicleStandardInputFK : MonoBehaviour
    {
        /// <summary>
        /// If left empty, OnEnable fills it from a VehicleController on the same GameObject; while
        /// it is null, Update does nothing.
        /// </summary>
        public VehicleController target;                	// Reference to the vehicle that should be controlled

        /// <summary>
        /// When true, the brake pedal reverses once the car is nearly stopped and the throttle
        /// brakes while reversing; when false, a Ctrl key must be held to reverse.
        /// </summary>
        public bool continuousForwardAndReverse = true;	    // Determines if it's possible to accelerate in both vertical directions without first releasing the controls
			
		public string steerAxis = "Horizontal";				// Axis to control the steering of the vehicle (May need to be tweaked). Axis must be defined in the Input Settings manager.
		public string throttleAndBrakeAxis = "Vertical";	// Axis to control both throttle and brake of the vehicle (May need to be tweaked). Axis must be defined in the Input Settings manager.
		/// <summary>
		/// Read through Input.GetAxis in keyboard mode and clamped to 0..1 to give the handbrake
		/// value.
		/// </summary>
		public string handbrakeAxis = "Jump";				// Axis to activate the handbrake of the vehicle (May need to be tweaked). Axis must be defined in the Input Settings manager.

		public KeyCode resetVehicleKey = KeyCode.Return;    // Key for resetting vehicle position

        [Header("Special Effects")]
        public GameObject tailLightsObject;

        /// <summary>
        /// Set on the reset key's frame and cleared once ResetVehicle runs, so an early return in
        /// Update leaves the reset pending until a later frame reaches the end.
        /// </summary>
        private bool m_doReset;
        /// <summary>
        /// Touch-mode steering; it keeps its value between frames while a steer button stays
        /// touched.
        /// </summary>
        private float touchSteerInput;
        /// <summary>
        /// Clamped steering from the previous frame, used in touch mode to restart a ramp from zero
        /// when the direction flips.
        /// </summary>
        private float inputXDirectionLastFrame;
        Ray uiRayTest;
        RaycastHit[] uiRayHits;

        /// <summary>
        /// Read each frame to scale throttle by 1 minus its value, so 0 gives full thrust and 1 or
        /// more gives none.
        /// </summary>
        public float carDamage;

		void OnEnable ()
		{
			// Find the target vehicle controller
			if(target == null)
				target = GetComponent<VehicleController>();
		}

        /// <summary>
        /// Ramp positions for right and left steering, shared by touch and keyboard modes and reset
        /// to 0 when no steer input is active.
        /// </summary>
        float testRightInput;
        float testLeftInput;

        void Start()
        {
            // Logs each connected joystick name, for diagnosis only.
            Utils.DebugLog("Number of joysticks connected: " + Input.GetJoystickNames().Length);
            for (int i = 0; i < Input.GetJoystickNames().Length; i++)
            {
                Utils.DebugLog("Found joystick: " + Input.GetJoystickNames()[i]);
            }
        }

        /// <summary>
        /// Stored as a field rather than a local, so each mode overwrites it every frame before it
        /// is clamped.
        /// </summary>
        float steerInput;

        void Update ()
		{
            if (target == null)
                return;

            if (Input.GetKeyDown(resetVehicleKey))
                m_doReset = true;

            if (target == null)
                return;

            // No vehicle input is produced on the main menu scene.
            if (Application.loadedLevelName == "MainMenu")
                return;
            
            float throttleInput = 0;
            float brakeInput = 0;
            float touchBrake = 0;
            float touchThrust = 0;
            float touchHandBrake = 0;

            bool inputX = false;

            switch (GameGlobals.inputMode)
            {
                case InputMode.TILT:
                    {
                            // In tilt mode, touches only drive the pedals; steering comes from the
                            // accelerometer below.
                            if (Input.touchCount > 0)
                            {
                                for (int i = 0; i < Input.touchCount; i++)
                                {
                                    if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
                                    {
                                        continue;
                                    }

                                    // Each active touch is cast from the UI camera against the UI
                                    // layer, and the name of each collider it hits chooses the
                                    // control.
                                    uiRayTest = UICamera.currentCamera.ScreenPointToRay(Input.GetTouch(i).position);
                                    uiRayHits = Physics.RaycastAll(uiRayTest, 1000f, 1 << LayerMask.NameToLayer("UI"));

                                    for (int j = 0; j < uiRayHits.Length; j++)
                                    {
                                        if (uiRayHits[j].collider.gameObject.name == "Control - Accelerate")
                                        {
                                            touchThrust = 1;
                                        }
                                        else if (uiRayHits[j].collider.gameObject.name == "Control - Break")
                                        {
                                            touchBrake = 1;
                                        }
                                        else if (uiRayHits[j].collider.gameObject.name == "Control - HandBreak")
                                        {
                                            touchHandBrake = 1;
                                        }
                                    }
                                }
                            }

                            float i_accelero;
                            i_accelero = Input.acceleration.x;
                            // Squaring makes the response gentle near level and steep near the
                            // edges, and the sign is put back afterwards. For example, x = 0.4
                            // gives 0.16 * 2.5 = 0.4, x = -0.4 gives -0.4, and x = 0.7 gives
                            // 1.225, which the later clamp cuts to 1, so full lock is reached at
                            // about |x| = 0.63.
                            steerInput = Mathf.Pow(i_accelero, 2);
                            steerInput *= 2.5f;
                            if (i_accelero < 0)
                            {
                                steerInput *= -1;
                            }
                        
                        break;
                    }
                case InputMode.TOUCH:
                    {
                        if (Input.touchCount > 0)
                            {
                            for (int i = 0; i < Input.touchCount; i++)
                                {
                                if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
                                {
                                    continue;
                                }

                                uiRayTest = UICamera.currentCamera.ScreenPointToRay(Input.GetTouch(i).position);
                                    uiRayHits = Physics.RaycastAll(uiRayTest, 1000f, 1 << LayerMask.NameToLayer("UI"));

                                    for (int j = 0; j < uiRayHits.Length; j++)
                                    {
                                        if(uiRayHits[j].collider.gameObject.name == "Control - Left")
                                        {
                                            // If the last frame steered right, the left ramp
                                            // restarts at 0 so a direction change does not resume
                                            // an old ramp.
                                            if(-1f * inputXDirectionLastFrame < 0)
                                                testLeftInput = 0;

                                            // The ramp moves 0.9 per second and the curve is
                                            // squared and capped at 0.7. After 0.5 s held, the
                                            // ramp is -0.45, giving 0.2025 * 0.7, about -0.14; a
                                            // full press of about 1.1 s gives -0.7.
                                            testLeftInput = Mathf.MoveTowards(testLeftInput, -1, Time.deltaTime * 0.9f);

                                            touchSteerInput = Mathf.Pow(testLeftInput, 2) * 0.7f;
                                            touchSteerInput *= -1;

                                            inputX = true;
                                        }
                                        else if (uiRayHits[j].collider.gameObject.name == "Control - Right")
                                        {
                                            // Mirror of the left case: a left turn last frame
                                            // restarts the right ramp.
                                            if (1f * inputXDirectionLastFrame < 0)
                                                testRightInput = 0;

                                            testRightInput = Mathf.MoveTowards(testRightInput, 1, Time.deltaTime * 0.9f);

                                            touchSteerInput = Mathf.Pow(testRightInput, 2) * 0.7f;

                                            inputX = true;
                                        }

                                        // Pedal checks use a separate if chain, so one hit can
                                        // count both as a steer button and as a pedal.
                                        if (uiRayHits[j].collider.gameObject.name == "Control - Accelerate")
                                        {
                                            touchThrust = 1;
                                        }
                                        else if (uiRayHits[j].collider.gameObject.name == "Control - Break")
                                        {
                                            touchBrake = 1;
                                        }
                                        else if (uiRayHits[j].collider.gameObject.name == "Control - HandBreak")
                                        {
                                            touchHandBrake = 1;
                                        }
                                    }
                            }
                        }

                            // Store Touch Input
                            steerInput = touchSteerInput;

                            // With no steer button touched this frame, both ramps drop to 0 so the
                            // next press starts again from zero.
                            if (!inputX)
                            {
                                testLeftInput = 0;
                                testRightInput = 0;

                                steerInput = 0;
                            }
                        
                        break;
                    }
                case InputMode.KEYBOARD:
                    {
                        touchThrust = Mathf.Clamp01(-Input.GetAxis("Vertical"));
                        touchBrake = Mathf.Clamp01(Input.GetAxis("Vertical"));

                        if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                        {
                            // Left keys win when both directions are held. The ramp moves 1.25 per
                            // second and is squared, so after 0.4 s the steer is 0.5 squared =
                            // 0.25, and full lock comes after 0.8 s.
                            testLeftInput = Mathf.MoveTowards(testLeftInput, -1, Time.deltaTime * 1.25f);

                            steerInput = Mathf.Pow(testLeftInput, 2);
                                steerInput *= -1;
                        }
                        else if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                        {
                            testRightInput = Mathf.MoveTowards(testRightInput, 1, Time.deltaTime * 1.25f);

                            steerInput = Mathf.Pow(testRightInput, 2);
                            }
                        else
                        {
                            testLeftInput = 0;
                            testRightInput = 0;

                            steerInput = 0;
                        }

                        if (steerInput == 0)
                        {
                            // The joystick steers only when no steer key is held.
                            steerInput = Mathf.Clamp(Input.GetAxis("JoyStick_Horizontal"), -1, 1);
                        }

                        // The positive half of the throttle axis is throttle and the negative half
                        // is brake. If the keyboard axis reads 0, the joystick's vertical axis is
                        // used with its sign inverted.
                        touchThrust = Mathf.Clamp01(Input.GetAxis(throttleAndBrakeAxis));
                        if (touchThrust == 0)
                        {
                            touchThrust = Mathf.Clamp01(-Input.GetAxis("JoyStick_Vertical"));
                        }

                        touchBrake = Mathf.Clamp01(-Input.GetAxis(throttleAndBrakeAxis));
                        if (touchBrake == 0)
                        {
                            touchBrake = Mathf.Clamp01(Input.GetAxis("JoyStick_Vertical"));
                        }

                        touchHandBrake = Mathf.Clamp01(Input.GetAxis(handbrakeAxis));

                        break;
                    }
            }
            
			// Keeps every mode's steering within -1..1, which is also the value stored for next
			// frame's direction check.
			steerInput = Mathf.Clamp(steerInput, -1, 1);
            inputXDirectionLastFrame = steerInput;

            if (GameGlobals.gameType != GameTypes.GAMETYPE_CUSTOM)
            {
                GameGlobals.carDamage = carDamage;
                // Example: carDamage 0.25 gives dmg 0.75, so full thrust becomes 0.75. Custom game
                // types skip this scaling entirely.
                float dmg = 1f - carDamage;
            dmg = Mathf.Clamp01(dmg);

                touchThrust = touchThrust * dmg;


                if (carDamage == 1f)
            {
                brakeInput = 0f;
            }
            }

            if(continuousForwardAndReverse)
            {
                float rotThresholdFWD = 0.1f;
                float rotThresholdREV = 0.1f;
                
                // Above 0.1 forward speed the pedals pass straight through, so the brake brakes
                // while moving forward.
                if(target.speed > rotThresholdFWD)
                {
                    throttleInput = touchThrust;
                    brakeInput = touchBrake;
                }
                else if(touchBrake > rotThresholdREV)
                {
                    // Nearly stopped or reversing with the brake past 0.1, the brake pedal becomes
                    // reverse throttle.
                    throttleInput = -touchBrake;
                    brakeInput = 0;
                }
                else if(touchThrust > rotThresholdREV)
                {
                    // Throttle while reversing faster than 0.1 acts as a brake. For example, at
                    // speed -2 with full thrust, brake is 1 until speed rises above -0.1, after
                    // which it becomes forward throttle. If neither pedal passes 0.1, both outputs
                    // stay 0.
                    if (target.speed < -rotThresholdFWD)
                    {
                        throttleInput = 0;
                        brakeInput = touchThrust;
                    }
                    else
                    {
                        throttleInput = touchThrust;
                        brakeInput = 0;
                    }
                }
            }
            else
            {
                // Without continuous mode, holding either Ctrl key turns the brake pedal into
                // reverse throttle.
                bool reverseInput = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

                if (!reverseInput)
                {
                    throttleInput = touchThrust;
                    brakeInput = touchBrake;
                }
                else
                {
                    throttleInput = -touchBrake;
                    brakeInput = 0;
                }
            }

            // Outside the in-game state the car is held with full brake and no throttle, while
            // steering and handbrake still pass through.
            if (GameGlobals.levelState != GameGlobalsLevelState.INGAME)
            {
                throttleInput = 0;
                brakeInput = 1;
            }

            // This uses the mapped brake, so reversing with the brake pedal, which sets brake to
            // 0, does not light the tail lights.
            if ((brakeInput != 0 || touchHandBrake != 0) && QualitySettings.GetQualityLevel() >= 2)
            {
                tailLightsObject.SetActive(true);
            }
            else
            {
                tailLightsObject.SetActive(false);
            }

            // Feed input to the vehicle
            target.steerInput = steerInput;
			target.throttleInput = throttleInput;
			target.brakeInput = brakeInput;
			target.handbrakeInput = touchHandBrake;

            // Reset the vehicle if the reset key is pressed
            if (m_doReset)
            {
                // Runs after the inputs are fed, and clears the flag so the reset happens only
                // once per press.
                target.ResetVehicle();
                m_doReset = false;
            }

        }

        void FixedUpdate()
        {
        }
    }
}
