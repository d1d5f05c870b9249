/*
 * Runs a one-time tap-through tutorial. CheckTutorial starts it unless the "tutorial" PlayerPrefs
 * key holds a non-zero value. While it runs, time is nearly frozen, and each tap on the panel's
 * Button shows the next step's object and hides the rest. After the last step the key is set to 1,
 * normal time resumes and the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{

		private Button btn;
		public GameObject TutorialPanel;
		public TutorialStep[] Steps;
		int currentStep=0;

		void Awake ()
		{
				if (TutorialPanel) {
						btn = TutorialPanel.GetComponent<Button> ();
						if (btn)
								btn.onClick.AddListener (TapToScreen);
				}
		}

		public void CheckTutorial ()
		{
				if (TutorialPanel && Steps.Length > 0) {
						if (!PlayerPrefs.HasKey ("tutorial") || PlayerPrefs.GetInt ("tutorial") == 0) {
								StartTutorial ();
						} 
				}
		}

		void StartTutorial ()
		{ 
				if (TutorialPanel) {
						Time.timeScale = 0.0001f;
						TutorialPanel.SetActive (true);
						// Starting at -1 lets the first TapToScreen call show step 0.
						currentStep = -1;
						TapToScreen ();
				}
		}

		void TapToScreen ()
		{
				currentStep++;

				for (int i = 0; i < Steps.Length; i++) {
						if (Steps [i].tutorialObject)
								Steps [i].tutorialObject.SetActive (i == currentStep);
				}

				if (currentStep >= Steps.Length) {
						PlayerPrefs.SetInt ("tutorial", 1);
						Time.timeScale = 1f;
						if (TutorialPanel)
								TutorialPanel.SetActive (false);
				}

		}
}
