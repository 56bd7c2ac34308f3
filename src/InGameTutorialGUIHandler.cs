/*
 * Runs a tutorial as a state machine. tutorialIndex picks the current step, and secondCounter
 * counts whole seconds through InvokeRepeating. Each step sets its prompt, then moves on through
 * StepCounter after a timeout, a matching vehicle input or reaching the next checkpoint number.
 * StepCounter sets secondCounter back to 0, so every step times from its own start. After step 13
 * no branch matches, and Update does nothing further.
 */
using UnityEngine;

public class InGameTutorialGUIHandler : MonoBehaviour {
	public UIPanel uiPanelTutorial;
	public UILabel uiLabelTutorialText;
	private int tutorialIndex;
	private int secondCounter;
	private EVP.VehicleController vehicleController;
	
	public AudioSource audioSourceCorrectAction;
	
	public GameObject accelerateIcon;
	public GameObject breakIcon;
	public GameObject turnLeftIcon;
	public GameObject turnRightIcon;
	public GameObject pauseIcon;
	
	void Start () 
	{
		InvokeRepeating("OnASecondPassed", 1.0f, 1.0f);
		// Needs an object tagged "Player" that has an EVP.VehicleController. The control steps
		// read its throttle, brake and steer inputs.
		vehicleController = GameObject.FindGameObjectWithTag("Player").GetComponent<EVP.VehicleController>();
	}

	void Update ()
	{
		// Steps 0 to 2 are timed messages. The counter must pass the limit, so "> 2" advances
		// after 3 seconds.
		if(tutorialIndex == 0)
		{
			uiLabelTutorialText.text = "Hey you! Follow the instructions";
			if(secondCounter > 2)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 1)
		{
			uiLabelTutorialText.text = "The goal of this game is to complete\n each course as fast as possible";
			if(secondCounter > 5)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 2)
		{
			uiLabelTutorialText.text = "There is only 1 rule \nyou must pass each checkpoint!";
			if(secondCounter > 5)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 3)
		{
			if(GameGlobals.inputMode == InputMode.KEYBOARD) 
			{
				uiLabelTutorialText.text = "Press W to accelerate";
			}	else
			{
				// The spaces in these prompts leave room for the button icon switched on next to
				// the text.
				uiLabelTutorialText.text = "Press    to accelerate";
				accelerateIcon.SetActive(true);
			}
			
			if(vehicleController.throttleInput > 0)
			{
				audioSourceCorrectAction.Play();
				accelerateIcon.SetActive(false);
				StepCounter();
			}
		}
		else if (tutorialIndex == 4)
		{
			if(GameGlobals.inputMode == InputMode.KEYBOARD) 
			{
				uiLabelTutorialText.text = "Great! Now press S to break";
			}	else
			{
				uiLabelTutorialText.text = "Great! Now press   to break";
				breakIcon.SetActive(true);
			}
			if(vehicleController.brakeInput > 0)
			{
				audioSourceCorrectAction.Play();
				breakIcon.SetActive(false);
				StepCounter();
			}
		}
		else if (tutorialIndex == 5)
		{
			uiLabelTutorialText.text = "Accelerate again!";
			if(vehicleController.throttleInput > 0)
			{
				audioSourceCorrectAction.Play();
				StepCounter();
			}
		}
		else if (tutorialIndex == 6)
		{
			if(GameGlobals.inputMode == InputMode.KEYBOARD) 
			{
				uiLabelTutorialText.text = "Cool! Now press A to steer left";
			}	
			else if (GameGlobals.inputMode == InputMode.TOUCH) 
			{
				uiLabelTutorialText.text = "Cool! Now press    to steer left";
				turnLeftIcon.SetActive(true);
			}	
			else
			{
				uiLabelTutorialText.text = "Cool! Tilt your phone left to steer left";
			}
			
			// Negative steer input counts as steering left, and positive as steering right in the
			// next step.
			if(vehicleController.steerInput < 0)
			{
				audioSourceCorrectAction.Play();
				turnLeftIcon.SetActive(false);
				StepCounter();
			}
		}
		else if (tutorialIndex == 7)
		{
			if(GameGlobals.inputMode == InputMode.KEYBOARD) 
			{
				uiLabelTutorialText.text = "Excellent! Now press D to steer right";
			}	
			else if (GameGlobals.inputMode == InputMode.TOUCH) 
			{
				uiLabelTutorialText.text = "Excellent! Now press    to steer right";
				turnRightIcon.SetActive(true);
			}	
			else
			{
				uiLabelTutorialText.text = "Excellent! Tilt your phone right to steer right";
			}
			
			if(vehicleController.steerInput > 0)
			{
				audioSourceCorrectAction.Play();
				turnRightIcon.SetActive(false);
				StepCounter();
			}
		}
		else if (tutorialIndex == 8)
		{
			// The prompt is blank from seconds 3 to 4, then shows the arrow hint from 5 to 8, then
			// clears. The step ends when the next checkpoint number becomes 2.
			if(secondCounter < 3)
			{
				uiLabelTutorialText.text = "See that checkpoint ahead? \nDrive through it!";	
			}
			else if(secondCounter > 4 && secondCounter < 9 )
			{
				uiLabelTutorialText.text = "If you get lost just follow the arrow.";
			}
			else
			{
				uiLabelTutorialText.text = string.Empty;
			}
			
			if(GameGlobals.nextCheckPointNumber == 2)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 9)
		{
			if(secondCounter > 2 && secondCounter < 8  )
			{
				uiLabelTutorialText.text = "Turn around the corner";
			}else
			{
				uiLabelTutorialText.text = string.Empty;
			}
			if(GameGlobals.nextCheckPointNumber == 3)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 10)
		{
			if(secondCounter > 2 && secondCounter < 5  )
			{
				uiLabelTutorialText.text = "Watch out for traffic!";
			}else
			{
				uiLabelTutorialText.text = string.Empty;
			}
			if(GameGlobals.nextCheckPointNumber == 4)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 11)
		{
			if(secondCounter > 2 && secondCounter < 5  )
			{
				uiLabelTutorialText.text = "Great! Follow the checkpoints!";
			}else
			{
				uiLabelTutorialText.text = string.Empty;
			}
			if(GameGlobals.nextCheckPointNumber == 5)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 12)
		{
			if(secondCounter > 1 && secondCounter < 5  )
			{
				uiLabelTutorialText.text = "Complete another lap!";
			}else
			{
				uiLabelTutorialText.text = string.Empty;
			}
			// Waiting for checkpoint 1 to be next again marks a completed lap.
			if(GameGlobals.nextCheckPointNumber == 1)
			{
				StepCounter();
			}
		}
		else if (tutorialIndex == 13)
		{
			if(secondCounter > 5 && secondCounter < 7  )
			{
				if(GameGlobals.inputMode == InputMode.KEYBOARD) 
				{
					uiLabelTutorialText.text = "Press ESC to pause & change settings";
				}else
				{
					pauseIcon.SetActive(true);
					uiLabelTutorialText.text = "Press    to pause & change settings";
				}
			}
			// The pause hint shows only at second 6, and after second 7 the tutorial clears its
			// text and icon and advances out of the last step.
			if(secondCounter > 7)
			{
				uiLabelTutorialText.text = string.Empty;
				pauseIcon.SetActive(false);
				StepCounter();
			}
		}
	}
	
	void OnASecondPassed()
	{
		secondCounter ++;
	}
	
	void StepCounter()
	{
		secondCounter = 0;
		tutorialIndex ++;
		
	}
	
	public void OnSkipTutorial()
	{
		// Saves the skip choice to PlayerPrefs. The tutorial panel is then hidden.
		PlayerPrefs.SetInt("SkipTutorial",1);
		PlayerPrefs.Save();
		uiPanelTutorial.gameObject.SetActive(false);
	}
}
