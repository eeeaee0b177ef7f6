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

		if(Managers.TimeManager.GetTimeRatio() == 1.0f)
		{
			m1XSpeedOnImage.gameObject.SetActive (true);
		}
		else if(Managers.TimeManager.GetTimeRatio() == 3.0f)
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
		Managers.TimeManager.SetTimeRatio (1, true, true);
		
		m1XSpeedOnImage.gameObject.SetActive (true);
		m2XSpeedOnImage.gameObject.SetActive (false);
		m3XSpeedOnImage.gameObject.SetActive (false);
	}

	public void TurnOn2XSpeed ()
	{
		Managers.TimeManager.SetTimeRatio (3, true, true);
		m1XSpeedOnImage.gameObject.SetActive (false);
		m2XSpeedOnImage.gameObject.SetActive (true);
		m3XSpeedOnImage.gameObject.SetActive (false);
	}

	public void TurnOn3XSpeed ()
	{
		Managers.TimeManager.SetTimeRatio (9, true, true);
		m1XSpeedOnImage.gameObject.SetActive (false);
		m2XSpeedOnImage.gameObject.SetActive (false);
		m3XSpeedOnImage.gameObject.SetActive (true);
	}
}
