/*
 * Picks one challenge debuff for a room, weighted toward the play style the player is strongest
 * in, and applies it. ReadStats must run first. It caches the player's components, current stats
 * and run progress, then calls ChooseDebuff. ChooseDebuff scores five styles, turns the scores
 * into cumulative thresholds and rolls against them. The chosen debuff changes a stat or the
 * flashlight and asks SpawnInRoom for a challenge room. RegenStats writes the cached mana regen,
 * damage multiplier and acceleration back and turns the flashlight off.
 */
using UnityEngine;

public class PlayerDebuff : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject flashLight;
    
    private DefensiveStats defensiveStats;
    private OffensiveStats offensiveStats;
    private PlayerManaStats manaStats;
    private MovementScript movementScript;
    private int index;
    private float maxHealth;
    private float def;
    private float damageMultiplier;
    private float maxMana;
    private float manaRegen;
    private float attack;
    private float attackSpeed;
    private float attackPercent;
    private float acceleration;
    float numberOfRooms;
    float rooomsCleared;
    float currentLevel;
    float timeSpent;
    private int debuffChoice;

    /// <summary>
    /// Expected time per cleared room, used as the baseline of the speedrun score.
    /// </summary>
    float avgTime = 40f;

	public static PlayerDebuff Instance { get; private set; }

	enum DebuffType {Defensive, Offensive, Mana, Explorer, Speedrun};
    private void Awake() {
		Instance = this;
	}
    public void ReadStats(int roomIndex)
    {
		index = roomIndex;
        defensiveStats = player.GetComponent<DefensiveStats>();
        offensiveStats = player.GetComponent<OffensiveStats>();
        manaStats = player.GetComponent<PlayerManaStats>();
        movementScript = player.GetComponent<MovementScript>();

        maxHealth = defensiveStats.GetMaxHealth();
        def = defensiveStats.GetDef();
        damageMultiplier = defensiveStats.GetDamageMultiplier();
        maxMana = manaStats.GetMaxMana();
        manaRegen = manaStats.GetManaRegen();
        attack = offensiveStats.GetAttack();
        attackSpeed = offensiveStats.GetAttackSpeed();
        attackPercent = offensiveStats.GetAttackPercent();
        acceleration = movementScript.GetAcceleration();
        numberOfRooms = RoomGenerator.Instance.GetNumberOfRooms();
        rooomsCleared = SpawnInRoom.Instance.GetRoomsCleared();
        currentLevel = RoomGenerator.Instance.GetCurrentLevel();
        timeSpent = RoomGenerator.Instance.GetTimeSpent();

        ChooseDebuff();
    }

	public void RegenStats()
    {
        manaStats.SetManaRegen(manaRegen);
        defensiveStats.SetDamageMultiplier(damageMultiplier);
        movementScript.SetAcceleration(acceleration);
        flashLight.SetActive(false);
    }

    private void ChooseDebuff(){
        // Scores are percentages of level-scaled caps. At level 10, maxHp = 150 + 70*3 = 360 and
        // maxDef = 10 + 12 = 22, so max health 180 and def 11 give a defensive score of (50 +
        // 50)/2 = 50.
        float maxHp = 150f + 70f*currentLevel*3f/10f;
        float maxDef = 10f + 4f*currentLevel*3f/10f;
        float defensive = (maxHealth*100f/maxHp + def * 100f/maxDef)/2f;
        float maxAtkPercent = 100f;
        float offensive = attackPercent*100f/maxAtkPercent;
        float maxMana = 150f;
        float maxManaRegen = 100f;
        // this.maxMana is the player's cached value; the local maxMana is the cap of 150.
        float mana = (this.maxMana*100f/maxMana + manaRegen*100f/maxManaRegen)/2f;
        float explorer = rooomsCleared*100f/numberOfRooms;
        // Time spent against avgTime per cleared room. For example, 600 over 10 rooms gives
        // 600*100/400 = 150, which the check below caps at 100. Scores are capped only from above.
        float speedrun = (timeSpent*100f/(avgTime*rooomsCleared) );
        Debug.Log("Debuff Speed " + speedrun + " " + timeSpent + " " + avgTime*rooomsCleared);
        if(speedrun >100){
            speedrun = 100;
        }
        Debug.Log("Debuff: "+defensive + " " + offensive + " " + mana + " " + explorer + " " + speedrun);
        float total = defensive + offensive + mana + explorer + speedrun;
        // Each band gets 5 plus its share of 75, added up so the last threshold is always 100. For
        // scores 50, 20, 40, 30 and 60 (total 200) the thresholds are 23.75, 36.25, 56.25, 72.5
        // and 100. A higher score means a wider band.
        defensive = 5 + (75 * defensive/total);
        offensive = defensive + 5 + (75 * offensive/total);
        mana = offensive + 5 + (75 * mana/total);
        explorer = mana + 5 + (75 * explorer/total);
        speedrun = explorer + 5 + (75 *speedrun/total);
        Debug.Log("Debuff T: "+defensive + " " + offensive + " " + mana + " " + explorer + " " + speedrun);
        // Any roll above the explorer threshold falls through to Speedrun.
        float val = RoomGenerator.Instance.GetRandomGen();
        if (val <= defensive){
            ApplyDebuff(DebuffType.Defensive);
        }
        else if (val <= offensive){
            ApplyDebuff(DebuffType.Offensive);
        }
        else if (val <= mana){
            ApplyDebuff(DebuffType.Mana);
        }
        else if (val <= explorer){
            ApplyDebuff(DebuffType.Explorer);
        }
        else {
            ApplyDebuff(DebuffType.Speedrun);
        }
        return;

    }

    private void ApplyDebuff(DebuffType debuff){
        switch(debuff){
            case DebuffType.Defensive:
                DefensiveDebuff();
                return;
            case DebuffType.Offensive:
                OffensiveDebuff();
                return;
            case DebuffType.Mana:
                ManaDebuff();
                return;
            case DebuffType.Explorer:
                ExplorerDebuff();
                return;
            case DebuffType.Speedrun:
                SpeedrunDebuff();
                return;
            default:
                return;
        }
    }

    private void DefensiveDebuff(){
        Debug.Log("Defensive Debuff");
        // The integer Random.Range excludes its maximum, so debuffChoice is 0 or 1 and each branch
        // runs half the time.
        debuffChoice = Random.Range(0, 2);
        if (debuffChoice%2 == 0){
            // The multiplier is scaled from the value cached by ReadStats, which RegenStats writes
            // back.
            defensiveStats.SetDamageMultiplier(damageMultiplier *50);
        }
        else{
            movementScript.SetAcceleration(acceleration*0.8f);
        }
        SpawnInRoom.Instance.SpawnChallengeRoom(index, 0, 0.3f, 2f);
    }

    private void OffensiveDebuff(){
        Debug.Log("Offensive Debuff");
        debuffChoice = Random.Range(0, 2);
        if (debuffChoice%2 == 0){
            // This debuff changes no stat; it varies only the last two challenge room arguments.
            SpawnInRoom.Instance.SpawnChallengeRoom(index, 0, 0.1f, 2f);
        }
        else{
            SpawnInRoom.Instance.SpawnChallengeRoom(index, 0, 0.3f, 3f);
        }
    }

    private void ManaDebuff(){
        Debug.Log("Mana Debuff");
        manaStats.SetManaRegen(0f);
        SpawnInRoom.Instance.SpawnChallengeRoom(index, 0, 0.3f, 2f);

    }

    private void ExplorerDebuff(){
        Debug.Log("Explorer Debuff");
        flashLight.SetActive(true);
        SpawnInRoom.Instance.SpawnChallengeRoom(index, 0, 0.3f, 2f);
    }

    private void SpeedrunDebuff(){
        Debug.Log("Speedrun Debuff");
        // Gives 8 to 14. This is the only debuff that passes a nonzero second argument.
        int time = Random.Range(8, 15);
        SpawnInRoom.Instance.SpawnChallengeRoom(index, time, 0.3f, 2f);
    }
}
