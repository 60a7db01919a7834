/*
 * Picks its prize on Awake from a roll of 0–999. The chances are 10% hammer, 10% refresh, 60% gem
 * worth 5, 10 or 15, and 20% gem worth 5 to 30 in steps of 5. It then shows the matching icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotchaItem : MonoBehaviour
{
    public enum PrizeType
    {
        Gem,
        Hammer,
        Refresh
    }
    public PrizeType prize;
    public GameObject objGem;
    public GameObject objHammer;
    public GameObject objRefresh;

    public Text txtGemCount;

    /// <summary>
    /// Hammer and refresh prizes keep this value of 1.
    /// </summary>
    public int value = 1;

    private void Awake()
    {
        int rand = Random.Range(0, 1000);
        if(rand < 100)
        {
            prize = PrizeType.Hammer;
            objHammer.SetActive(true);
        }
        else if(rand < 200)
        {
            prize = PrizeType.Refresh;
            objRefresh.SetActive(true);
        }
        else if(rand < 800)
        {
            prize = PrizeType.Gem;
            // The integer Random.Range excludes its upper bound, so this gives 1–3 times 5.
            value = Random.Range(1, 4) * 5;
            objGem.SetActive(true);
            txtGemCount.text = value.ToString();
        }
        else
        {
            prize = PrizeType.Gem;
            value = Random.Range(1, 7) * 5;
            objGem.SetActive(true);
            txtGemCount.text = value.ToString();
        }
    }
}
