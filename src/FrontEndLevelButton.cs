/*
 * Fills one stage button on the front end from saved progress: stage number, title, best score and
 * star sprites. A stage is unlocked when it is the first or the previous stage has at least one
 * star, the same rule FrontEnd.StartLevel checks. The score groups switch on whether a positive
 * score is saved.
 */
using UnityEngine;
using TMPro;

public class FrontEndLevelButton : MonoBehaviour
{
	public int m_stageIdx;
	public TextMeshProUGUI m_stageNumber;
	public TextMeshProUGUI m_stageTitle;
	public TextMeshProUGUI m_stageStars;
	public TextMeshProUGUI m_stageScore;
	public GameObject m_lockedGroup;
	public GameObject m_unlockedGroup;
	public GameObject m_hasScoreGroup;
	public GameObject m_noScoreGroup;

	int m_score;
	int m_stars;
	
	void Start()
	{
		m_stars = GameManager.GetStageStars(m_stageIdx);
		m_score = GameManager.GetStageScore(m_stageIdx);
		var canStart = m_stageIdx == 0 || GameManager.GetStageStars(m_stageIdx-1) > 0;

		m_lockedGroup.SetActive(!canStart);
		m_unlockedGroup.SetActive(canStart);
		m_hasScoreGroup.SetActive(m_score > 0);
		m_noScoreGroup.SetActive(m_score <= 0);

		// cosmetics
		m_stageNumber.text = string.Format("Stage {0}", m_stageIdx + 1);
		m_stageScore.text = string.Format("£{0}", m_score);
		m_stageTitle.text = GameManager.GetStageTitle(m_stageIdx);

		// TextMeshPro sprite tag for one star; counts above three still show three, and zero or
		// less shows none.
		var star = "<sprite name=\"star\">";
		var text = "";
		if (m_stars >= 1)
			text += star;
		if (m_stars >= 2)
			text += star;
		if (m_stars >= 3)
			text += star;

		m_stageStars.text = text;
	}

	void Update()
	{
	}
}
