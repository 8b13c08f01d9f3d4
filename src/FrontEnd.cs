/*
 * Runs the title screen: restores normal time, creates the audio manager up front, and starts
 * stage 0 on Space, or a picked stage only if the previous stage has at least one star.
 */
using UnityEngine;

public class FrontEnd : MonoBehaviour
{
	void Start()
	{
		Time.timeScale = 1f;

		_ = AudioManager.Instance;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			AudioManager.Instance.PlayOneShot("select");
			GameManager.StartLevel(0);
		}
	}
	
	public void StartLevel(int idx)
	{
		var valid = idx == 0 || GameManager.GetStageStars(idx-1) > 0;

		if (!valid)
			return;

		AudioManager.Instance.PlayOneShot("select");
		GameManager.StartLevel(idx);
	}
}
