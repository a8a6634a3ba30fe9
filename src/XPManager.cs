/*
 * Tracks experience, level and coins, and offers an ability on each level-up. AddXp banks
 * experience against the threshold for the current level. Crossing that threshold raises the
 * level, shows an ability from abilityList in the choice UI and raises OnLevelUp. ChangeAbility or
 * Ignore then settles the offer, removes that entry from the list so it is not offered again, and
 * raises OnChoiceMade.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XPManager : MonoBehaviour
{
    [SerializeField] private float[] experienceThreshold;

    [SerializeField] private List<AbilitySO> abilityList;
    [SerializeField] private AbilityUse ability;

    [SerializeField] private Image abilitySprite;
    [SerializeField] private TextMeshProUGUI abilityName;
    [SerializeField] private TextMeshProUGUI description;

    [SerializeField] private TextMeshProUGUI coinsCount;

    private AudioManager audioManager;

    private int currentLevel;
    private int maxLevel;
    private int random;
    private int index;
    private float xpLevel;

    private int playerCoins;

    public static XPManager Instance { get; private set; }
    public event System.EventHandler OnXpChanged;
    public event System.EventHandler OnLevelUp;
    public event System.EventHandler OnChoiceMade;

    // Gain xp for current lvl
    public void AddXp(float xpAdded)
    {
        // The amount is truncated first: AddXp(2.7f) adds 2.
        xpLevel += (int)xpAdded;
        // At most one level is gained per call, and the surplus is carried: with thresholds {10,
        // 20}, xp 8 and AddXp(15), xp becomes 23, then 13 at level 1, which stays below 20.
        if (currentLevel < maxLevel && xpLevel >= experienceThreshold[currentLevel])
        {
            Debug.Log("XPPP");
            xpLevel -= experienceThreshold[currentLevel];
            currentLevel++;
            AbilityChoice();
            OnLevelUp?.Invoke(this, System.EventArgs.Empty);
            audioManager.PlaySFX(audioManager.playerLevelUpSound);
        }
        OnXpChanged?.Invoke(this, System.EventArgs.Empty);
    }

    public int GetCoins()
    {
        return playerCoins;
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public float GetCurrentXp()
    {
        return xpLevel;
    }

    public void SetCoins(int coins)
    {
        playerCoins = coins;
        // The coins text shows loaded coins too.
        coinsCount.text = playerCoins.ToString() + " coins";
    }
    
    public void SetCurrentLevel(int level)
    {
        currentLevel = level;
    }

    public void SetCurrentXp(float xp)
    {
        xpLevel = xp;
        // The xp bar shows loaded experience too.
        OnXpChanged?.Invoke(this, System.EventArgs.Empty);
    }

    public float GetXpPercentage()
    {
        // maxLevel equals the threshold count, so at the top level there is no threshold to index
        // and the bar reads full.
        if (currentLevel == maxLevel) // Max Level
            return 1;

        return xpLevel / experienceThreshold[currentLevel];
    }

    public void ResetLevelAndCoins()
    {
        xpLevel = 0;
        currentLevel = 0;
        playerCoins = 0;
    }

    public bool CanAddCoins(int coins)
    {
        // Negative amounts are spends; this refuses any spend that would take the total below
        // zero, while AddCoins applies whatever it is given.
        if (playerCoins + coins < 0)
            return false;

        return true;
    }

    public void AddCoins(int coins)
    {
        playerCoins += coins;
        coinsCount.text = playerCoins.ToString() + " coins";
    }

    private void AbilityChoice()
    {
        // The offer uses the index that Update rolled most recently, frozen here so that
        // ChangeAbility or Ignore act on the same entry.
        index = random;
        abilitySprite.GetComponent<Image>().sprite = abilityList[index].sprite;
        abilityName.text = abilityList[index].name;
        description.text = abilityList[index].description;
    }

    public void ChangeAbility()
    {
        ability.SwitchAbility(abilityList[index]);
        abilityList.RemoveAt(index);
        OnChoiceMade?.Invoke(this, System.EventArgs.Empty);
    }

    public void Ignore()
    {
        abilityList.RemoveAt(index);
        OnChoiceMade?.Invoke(this, System.EventArgs.Empty);
    }

    private void Awake()
    {
        Instance = this;
        maxLevel = experienceThreshold.Count(); // Max is the array size
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    private void Update()
    {
        // Rerolled every frame over the current list length; Random.Range with int bounds excludes
        // the upper bound, so the index is valid while the list is not empty.
        random = Random.Range(0, abilityList.Count());
    }
}
