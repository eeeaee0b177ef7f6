/*
 * Drives three speed indicator images for 1x, 2x and 3x playback. On start it resumes time and
 * lights the image that matches the current ratio. Each button handler sets the time ratio and
 * lights only its own image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompubotTimeMaster : MonoBehaviour 
{
	[SerializeField] Image m1XSpeedOnImage;
	[SerializeField] Image m2XSpeedOnImage;
	[SerializeField] Image m3XSpeedOnImage;

    // Use this for initialization
    void Start () 
    {
    	m1XSpeedOnImage.gameObject.SetActive (false);
        m2XSpeedOnImage.gameObject.SetActive(false);
        m3XSpeedOnImage.gameObject.SetActive(false);
		
		Managers.TimeManager.ResumeTime ();

		// Any ratio other than normal or fast is shown with the 3x image.
		if(Managers.TimeManager.GetTimeRatio() == TimeManager.NormalSpeed)
		{
			m1XSpeedOnImage.gameObject.SetActive (true);
		}
		else if(Managers.TimeManager.GetTimeRatio() == TimeManager.FastSpeed)
		{
			m2XSpeedOnImage.gameObject.SetActive (true);
		}
		else
		{
			m3XSpeedOnImage.gameObject.SetActive (true);
		}
	}

	public void TurnOn1XSpeed ()
	{
		// All three handlers pass the same two true flags and differ only in the speed constant.
		Managers.TimeManager.SetTimeRatio (TimeManager.NormalSpeed, true, true);
		
		m1XSpeedOnImage.gameObject.SetActive (true);
		m2XSpeedOnImage.gameObject.SetActive (false);
		m3XSpeedOnImage.gameObject.SetActive (false);
	}

	public void TurnOn2XSpeed ()
	{
		Managers.TimeManager.SetTimeRatio (TimeManager.FastSpeed, true, true);
		m1XSpeedOnImage.gameObject.SetActive (false);
		m2XSpeedOnImage.gameObject.SetActive (true);
		m3XSpeedOnImage.gameObject.SetActive (false);
	}

	public void TurnOn3XSpeed ()
	{
		Managers.TimeManager.SetTimeRatio (TimeManager.FastestSpeed, true, true);
		m1XSpeedOnImage.gameObject.SetActive (false);
		m2XSpeedOnImage.gameObject.SetActive (false);
		m3XSpeedOnImage.gameObject.SetActive (true);
	}
}
