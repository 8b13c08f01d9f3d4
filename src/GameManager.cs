/*
 * Keeps the state of one stage run, together with the static table of stages and star scores.
 * StartLevel stores the stage index in a static field before loading the stage scene, so the
 * GameManager built there reads that stage's night flag. Awake makes the newest instance Instance
 * and finds the bike. Cash builds up through AddCash, and SaveScore keeps it in PlayerPrefs under
 * a key per stage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get { return s_instance; } }
    public BikeController PlayerBike { get { return m_playerBike; } }
    public int Cash { get { return m_cash; } }
    public float IntroTimer { get { return m_introTimer; } }
    public bool IsNight { get { return s_stageIsNight[s_stageIdx]; } }
    // Reaching the top star score wins the stage.
    public bool IsSuccess { get { return m_cash >= s_starScores[s_starScores.Length - 1]; } }

    void Awake()
    {
        s_instance = this;
        m_playerBike = FindObjectOfType<BikeController>();
    }

    void Update()
    {
        // Counts down from 3 s and stops at 0.
        m_introTimer = Mathf.Clamp(m_introTimer - Time.deltaTime, 0f, c_introTime);
    }

    public void AddCash(int value)
    {
        m_cash += value;
    }

    /// <summary>
    /// Keeps the run's cash as the stage's score only when it beats the best kept so far.
    /// </summary>
    public void SaveScore()
    {
        // A stage with no saved score reads 0, so a run with no cash saves nothing.
        if (m_cash > GetStageScore(s_stageIdx))
        {
            PlayerPrefs.SetInt(ScoreKey(s_stageIdx), m_cash);
            PlayerPrefs.Save();
        }
    }

    public static void StartLevel(int idx)
    {
        s_stageIdx = idx;
        SceneManager.LoadScene(c_stageScene);
    }

    public static int GetStageScore(int idx)
    {
        return PlayerPrefs.GetInt(ScoreKey(idx), 0);
    }

    public static int GetStageStars(int idx)
    {
        var score = GetStageScore(idx);
        var stars = 0;
        // One star per threshold met: a score of 260 passes 100 and 250 but not 500, giving 2.
        foreach (var starScore in s_starScores)
            if (score >= starScore)
                ++stars;

        return stars;
    }

    public static string GetStageTitle(int idx)
    {
        return s_stageTitles[idx];
    }

    static string ScoreKey(int idx)
    {
        return "StageScore" + idx;
    }

    const string c_stageScene = "Stage";
    const float c_introTime = 3f;

    static GameManager s_instance;
    static int s_stageIdx;
    static readonly string[] s_stageTitles = { "High Street", "Market Day", "Night Shift" };
    static readonly bool[] s_stageIsNight = { false, false, true };
    static readonly int[] s_starScores = { 100, 250, 500 };

    BikeController m_playerBike;
    int m_cash;
    float m_introTimer = c_introTime;
}
