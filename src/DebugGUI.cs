/*
 * Debug menu driven by UI button callbacks. Pressing D, when an InputHandler exists, toggles the
 * Content panel and raises OnDebugGUIOpened on opening. Most callbacks act directly on the
 * Level.Instance players, where slot 0 means Player1 and any other value means Player2. They
 * adjust energy and hero energy, toggle the second player's AI, destroy a base or change the match
 * time. The lag-simulator and Photon-stats toggles create or destroy named helper GameObjects and
 * keep their button labels in step with local flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


/// <summary>
/// A GUI that shows metrics about the current Photon Connection and can be used to toggle a lag simulator.
/// </summary>
public class DebugGUI : MonoBehaviour
{
    public GameObject Content;
    public Text ToggleAIText;
    /// <summary>
    /// Initialised with an empty delegate, so invoking it with no subscribers never hits null.
    /// </summary>
    public event Action OnDebugGUIOpened = () => { };

    /// <summary>
    /// These flags flip only when the matching toggle button is found by name, so they track
    /// whether a helper object was created.
    /// </summary>
    private bool isLagSimulating = false;
    private bool isShowingPhotonStats = false;

    public static DebugGUI Instance;
    void Awake()
    {
        // Instance holds whichever DebugGUI ran Awake last.
        Instance = this;
    }

    void Start()
    {
        // Key handling is skipped when no InputHandler instance exists at Start.
        if (InputHandler.Instance != null)
            InputHandler.Instance.OnKeyDown += HandleKeyDown;

        // The panel always starts hidden.
        SetDebugMenuState(false);
    }

    private void HandleKeyDown(KeyCode kcode)
    {
        if (kcode == KeyCode.D)
        {
            ToggleDebugMenue();
        }
    }

    public void ToggleDebugMenue()
    {
        // The new state is read back from activeSelf, so the event fires only when the panel
        // opens, not when it closes.
        SetDebugMenuState(!Content.activeSelf);
        if (Content.activeSelf)
            OnDebugGUIOpened();
    }

    private void SetDebugMenuState(bool newState)
    {
        Content.gameObject.SetActive(newState);
    }

    public void OnGive10EnergyToPlayer(int playerSlot)
    {
        // Any slot other than 0, such as 1 or -1, targets Player2.
        if (playerSlot == 0)
            Level.Instance.Player1.AdjustEnergyPoints(10f);
        else
            Level.Instance.Player2.AdjustEnergyPoints(10f);
    }

    public void SetUnlimitedEnergy(int playerSlot)
    {
        // Flips the flag instead of setting it, so two calls restore the original state.
        if (playerSlot == 0)
            Level.Instance.Player1.UnlimitedEnergy = !Level.Instance.Player1.UnlimitedEnergy;
        else
            Level.Instance.Player2.UnlimitedEnergy = !Level.Instance.Player2.UnlimitedEnergy;
    }

    public void OnGive100HeroEnergyToPlayer(int playerSlot)
    {
        if (playerSlot == 0)
            Level.Instance.Player1.FillupHeroEnergyByAmount(100f);
        else
            Level.Instance.Player2.FillupHeroEnergyByAmount(100f);
    }

    public void OnGive40HeroEnergyToPlayer(int playerSlot)
    {
        if (playerSlot == 0)
            Level.Instance.Player1.FillupHeroEnergyByAmount(40f);
        else
            Level.Instance.Player2.FillupHeroEnergyByAmount(40f);
    }

    public void OnGive80HeroEnergyToPlayer(int playerSlot)
    {
        if (playerSlot == 0)
            Level.Instance.Player1.FillupHeroEnergyByAmount(80f);
        else
            Level.Instance.Player2.FillupHeroEnergyByAmount(80f);
    }

    public void OnToggleAI()
    {
        Level.Instance.Player2.AI.Enabled = !Level.Instance.Player2.AI.Enabled;
        // The label is rebuilt after the toggle so it reflects the new AI state.
        ToggleAIText.text = "ToggleAI " + GetAIState();
    }

    public void OnToggleLagSim()
    {
        // If no object named ToggleLagSim exists, nothing happens and the flag stays as it was.
        GameObject lagSimToggle = GameObject.Find("ToggleLagSim");

        if (lagSimToggle)
        {
            Text t = lagSimToggle.GetComponentInChildren<Text>();
            isLagSimulating = !isLagSimulating;
            t.text = "Toggle Lag Simulator " + (isLagSimulating ? "On" : "Off");

            if (isLagSimulating)
            {
                // Each switch-on creates a new LagSimulator object; switching off destroys the
                // first object found under that name.
                GameObject lagSimulator = new GameObject("LagSimulator");
                lagSimulator.AddComponent<PhotonLagSimulationGui>();
            }
            else
            {
                GameObject lagSimulator = GameObject.Find("LagSimulator");

                if (lagSimulator)
                    Destroy(lagSimulator);
            }
        }
    }

    public void OnTogglePhotonStats()
    {
        GameObject phStats = GameObject.Find("TogglePhotonStats");

        if (phStats)
        {
            Text t = phStats.GetComponentInChildren<Text>();
            isShowingPhotonStats = !isShowingPhotonStats;
            t.text = "Toggle Photon Stats " + (isShowingPhotonStats ? "On" : "Off");

            if (isShowingPhotonStats)
            {
                GameObject photonStats = new GameObject("PhotonStats");
                // PhotonStats is found again by this name when the toggle is switched off.
                photonStats.AddComponent<PhotonStatsGui>();
            }
            else
            {
                GameObject photonStats = GameObject.Find("PhotonStats");

                if (photonStats)
                    Destroy(photonStats);
            }
        }
    }

    private string GetAIState()
    {
        bool state = Level.Instance.Player2.AI.Enabled;

        // Returns "Off" while the AI is enabled and "On" while it is disabled.
        return state ? "Off" : "On";
    }

    public void SpawnRandomUnit()
    {
        Level.Instance.Player2.AI.SpawnRandomUnit();
    }

    // ---------------------------
    // Player 1 ans Player 2 Control
    // ---------------------------
    public void OnShuffleCards()
    {
        PlayerCardsHandler.Instance.InitializeDeckHandler();
    }

    public void OnShuffleAllCards()
    {
        PlayerCardsHandler.Instance.ShuffleCards();
    }

    public void OnWinGame()
    {
        // Destroying the opponent's base ends the match in Player1's favour, and destroying
        // Player1's base does the reverse.
        Level.Instance.Player2.DestroyBase();
    }

    public void OnLoseGame()
    {
        Level.Instance.Player1.DestroyBase();
    }

    // ---------------------------
    // GameTime Control
    // ---------------------------
    public void OnEndGame()
    {
        Level.Instance.EndMatch();
    }

    public void SetTimeToOvertime()
    {
        // Passes the current GameTime minus 5 to SetGameTime; for example, 120 becomes 115.
        Level.Instance.SetGameTime(Level.Instance.GameTime - 5);
    }

    public void SetTimeToEnd()
    {
        Level.Instance.SetGameTime(175);
    }


    // -----------------
    // General Match commands
    // -----------------
    public void LeaveGame()
    {
        // The calls run in order: leave the match, clean up after it, then load the main menu.
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.AfterMatchCleanup();
        GameManager.Instance.GoToMainMenu();
    }
}
