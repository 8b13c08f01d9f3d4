/*
 * Awake makes the newest HUD the Instance; game code calls it to set the loot text, show the
 * police warning, and fill and show the game over group with the run's cash.
 */
using UnityEngine;
using TMPro;

public class HUD : MonoBehaviour
{
    public static HUD Instance { get { return s_instance; } }

    public TextMeshProUGUI m_lootPopupText;
    public TextMeshProUGUI m_gameOverCashText;
    public GameObject m_policeWarning;
    public GameObject m_gameOverGroup;

    void Awake()
    {
        s_instance = this;
    }

    public void LootPopup(int value, string desc)
    {
        // A handbag worth 50 shows "Handbag +£50".
        m_lootPopupText.text = string.Format("{0} +£{1}", desc, value);
    }

    public void PoliceArrived()
    {
        m_policeWarning.SetActive(true);
    }

    /// <summary>
    /// The game over group also tells the player that Space restarts.
    /// </summary>
    public void GameOver()
    {
        m_gameOverCashText.text = string.Format("£{0}", GameManager.Instance.Cash);
        m_gameOverGroup.SetActive(true);
    }

    static HUD s_instance;
}
