using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Card entry for RandomAI. info chooses which spawn spots are used.
/// </summary>
public class UnitAI
{
    public string uniqueID;
    public int level;
    public int cost;
    public UnitStatus info;

    public UnitAI() { }
}

/// <summary>
/// Computer opponent that plays random affordable cards when its energy passes a randomly chosen
/// threshold. It summons its hero once hero energy reaches 100.
/// </summary>
public class RandomAI
{
    public PlayerSlot PlayerSlotToControl;
    private Player Player;
    private bool _enabled;

    public bool Enabled
    {
        get
        {
            return this._enabled;
        }
        set
        {
            this._enabled = value;
        }
    }

    public bool IsLongMap = false;
    public bool Valid { get; set; }

    private string[] cardIds;
    private int[] cardLevels;

    private Vector3[] defencePositions;
    private Vector3[] attackPositions;
    private Vector3[] normalPositions;
    private int lastDefencePos;


    /*nextCardAt as Energy because: wanted cards in the Queue -1 instead of a straight credit bonus based 
     * on when the decks Card comes up - still is a credit bonus, as well as a vulnerability for the AI, 
     * but better balancing because countering - further Improvement: Select Offence Unit in AI reaction*/
    private int nextCardAt = 9;
    public int arenaLevel = 1;

    private int cardsInHandAmount = 4;
    private List<UnitAI> cardsInHand = new List<UnitAI>();
    private List<UnitAI> cardsInQueue = new List<UnitAI>();


    // --------------------------------

    public void SetupForPlayer(Player player)
    {
        this.arenaLevel = GlobalAppData.instance.getArenaLevel();
        this.Player = player;
        this.Player.PlayerLevel = this.arenaLevel;
        this.PlayerSlotToControl = player.Slot;
        this._enabled = true;

        // cardsInQueue is empty at this point, so Random.Range(0, 0) returns 0 and the index
        // lookup throws unless the queue is filled first.
        this.getStartHand();

        this.IsLongMap = SceneManagerHelper.ActiveSceneName.Equals("OneVsOneLongMatch");
        this.generateSpawnSpots();
    }

    private void generateSpawnSpots()
    {
        var defence = GameObject.FindGameObjectsWithTag("DefenceSpot");
        this.defencePositions = new Vector3[defence.Length];
        for (int i = 0; i < defence.Length; i++)
        {
            this.defencePositions[i] = defence[i].transform.position;
        }

        var attack = GameObject.FindGameObjectsWithTag("AttackSpot");
        this.attackPositions = new Vector3[attack.Length];
        for (int i = 0; i < attack.Length; i++)
        {
            this.attackPositions[i] = attack[i].transform.position;
        }

        var normal = GameObject.FindGameObjectsWithTag("NormalSpot");
        this.normalPositions = new Vector3[normal.Length];
        for (int i = 0; i < normal.Length; i++)
        {
            this.normalPositions[i] = normal[i].transform.position;
        }
    }

    private void getStartHand()
    {
        // init Queue and Hand to start in
        for (var i = 0; i < cardsInHandAmount; i++)
        {
            var index = UnityEngine.Random.Range(0, cardsInQueue.Count);
            cardsInHand.Add(cardsInQueue[index]);
            cardsInQueue.RemoveAt(index);
        }

    }

    /// <summary>
    /// Picks a Random Commander
    /// </summary>
    private void PickRandomCommander()
    {
        var pick = UnityEngine.Random.Range(0, 3);
        switch (pick)
        {
            case 0:
                this.Player.HeroId = "cd_0_001";
                break;
            case 1:
                this.Player.HeroId = "cd_0_002";
                break;
            case 2:
                this.Player.HeroId = "cd_0_003";
                break;
            default:
                this.Player.HeroId = "cd_0_001";
                break;
        }

    }

    #region Operation functions
    /// <summary>
    /// Updates the internal functions of the AI - Tests whenter a Card should be played, or the Super move should be  used
    /// </summary>
    public void UpdateAI()
    {
        if (this.Player == null || !this._enabled)
        {
            return;
        }

        //if I have enough energy for SuperMove and no Hero on the Field, play Hero
        if (this.Player.HeroEnergy >= 100f && !this.Player.HasHeroUnitOnField)
        {
            var unit = GlobalAppData.instance.unitsDictionary[this.Player.HeroMechanic.HeroUnitForCurrentStage];
            // AIInfo must match a UnitStatus name exactly, or Enum.Parse throws.
            var type = (UnitStatus)System.Enum.Parse(typeof(UnitStatus), unit.AIInfo);
            Level.Instance.AddEntitiesForPlayerAtPos(this.Player.HeroMechanic.HeroUnitForCurrentStage, this.PlayerSlotToControl,
                startPos(type), this.Player.PlayerLevel, false, -1, -1);
        }

        // if the energy crosses the threshold for the next card play, try to play a card
        if (this.Player.CurrentEnergyPoints > this.nextCardAt)
        {
            this.tryToPlayCard();
        }

    }

    /// <summary>
    /// Returns a start Position abstracted from actual Worls Position to screen position
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private Vector2 startPos(UnitStatus info)
    {
        var pos = this.getPos(info);
        var pos2 = TransformExtensions.ToVector2(pos);
        return pos2;
    }
    /// <summary>
    /// Tests cards in hand wether the are possible to play based on credit,
    /// selects one of the possible and replaces the played card in hand with the first card from Queue,
    /// and settes the point for Card play over credit threshhold
    /// </summary>
    private void tryToPlayCard()
    {
        var possibleCards = new List<UnitAI>();
        foreach (var card in cardsInHand)
        {
            if (card.cost <= this.Player.CurrentEnergyPoints)
            {
                possibleCards.Add(card);
            }
        }

        if (possibleCards.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, possibleCards.Count);
            var card = possibleCards[index];
            // The played card goes to the back of the queue and the queue's front card fills the
            // hand, keeping the hand at a fixed size.
            cardsInQueue.Add(possibleCards[index]);
            cardsInHand.Remove(card);
            cardsInHand.Add(cardsInQueue[0]);
            cardsInQueue.RemoveAt(0);
            this.playCard(card);
            this.setNextCardAt();
        }
        else
        {
            // Nothing affordable: raising the threshold by one makes the next attempt wait for
            // more energy.
            this.nextCardAt++;
        }
    }

    /// <summary>
    /// Used to determin when trying to play next time
    /// </summary>
    private void setNextCardAt()
    {

        // Random.Range with ints excludes the maximum, so this picks 1 to 9.
        this.nextCardAt = UnityEngine.Random.Range(1, 10);
        if (this.nextCardAt < this.Player.CurrentEnergyPoints)
        {
            this.setNextHigherEnergiePoints();
        }
    }

    /// <summary>
    /// if nextCardAt is lower than currently and does not equal to 10 whitch was end of iterating, re-itareate
    /// </summary>
    private void setNextHigherEnergiePoints()
    {
        this.nextCardAt += 1;
        // Steps up one at a time until the threshold reaches current energy, stopping at 10 at
        // most.
        if (this.nextCardAt < this.Player.CurrentEnergyPoints && this.nextCardAt != 10)
        {
            this.setNextHigherEnergiePoints();
        }
    }

    /// <summary>
    /// Spawns the given card's unit at a start position matching its AI info
    /// </summary>
    private void playCard(UnitAI unit)
    {
        Level.Instance.AddEntitiesForPlayerAtPos(unit.uniqueID, this.PlayerSlotToControl, startPos(unit.info), unit.level, false, -1, -1);
    }
    #endregion

    #region Deprecate
    public void SpawnRandomUnit()
    {
        string[] randomSpawnUnits = { "ud_2_01" };
        int randomIndex = UnityEngine.Random.Range(0, randomSpawnUnits.Length);
        string unitIdToSpawn = randomSpawnUnits[randomIndex];

        var fullPos = CreateRandomSpawnPos();

        var pos = TransformExtensions.ToVector2(fullPos);
        Level.Instance.AddEntitiesForPlayerAtPos(unitIdToSpawn, this.PlayerSlotToControl, pos, 1, false, -1, -1);
    }
    #endregion


    /// <summary>
    /// Checks the possible start Position type and returns a Random one based on SceneLayout and Case
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private Vector3 getPos(UnitStatus info)
    {
        var pos = Vector3.zero;

        // Maps without attack spots fall back to a random position for every unit type.
        if (this.attackPositions.Length <= 0)
        {
            return this.CreateRandomSpawnPos();
        }
        if (info == UnitStatus.Attacking || info == UnitStatus.Tank)
        {
            pos = this.attackPositions[UnityEngine.Random.Range(0, this.attackPositions.Length)];
        }
        if (info == UnitStatus.Defence || info == UnitStatus.Spawning)
        {
            var randomDefPos = UnityEngine.Random.Range(0, this.defencePositions.Length);
            if (this.lastDefencePos == randomDefPos)
            {//if defence was last Chosen, reiterate
                // A repeated defence pick is redrawn.
                return this.getPos(info);
            }
            else
            {
                this.lastDefencePos = randomDefPos;
                pos = this.defencePositions[randomDefPos];
            }
        }

        if (info == UnitStatus.Normal)
        {
            pos = this.normalPositions[UnityEngine.Random.Range(0, this.normalPositions.Length)];
        }

        //failsave - else random pos
        if (pos == Vector3.zero)
        {
            pos = this.CreateRandomSpawnPos();
        }
        return pos;
    }

    private Vector3 CreateRandomSpawnPos()
    {
        var min = 6f;
        var minY = 2f;
        var max = 13f;

        // The long map uses a wider and farther spawn band: x from -8 to 8 and y from 13 to 25,
        // against -6 to 6 and 2 to 13.
        if (this.IsLongMap)
        {
            min = 8f;
            minY = 13f;
            max = 25f;
        }

        Vector3 pos = Vector3.zero;
        pos.x = UnityEngine.Random.Range(-min, min);
        pos.y = UnityEngine.Random.Range(minY, max);
        pos.z = 0.1f;
        return pos;
    }
}
