/*
 * Moves the player through a numbered chain of tasks held in Player.task. Update polls game state
 * on a timer and, when the current task's condition holds, advances with NextTask (plus one) or
 * jumps with SetTask. Both reset subTask, clear windowOpened and call OpenWindow, which toggles
 * the object lists on the most recently awakened instance. The static AttackTown, MoveCargo,
 * SolveTownsTask and SolveAbordage calls set flags that some task checks read. An instance must
 * have run Awake before any of the static advance methods is called.
 */
using System;

[Serializable]
public class TaskManager : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject[] windowToOpen;
    public UnityEngine.GameObject[] objectToHide;
    /// <summary>
    /// Whole-second game time at which the next task check may run, truncated from a float. For
    /// example, Awake at Time.time 3.7 stores (int)4.2 = 4.
    /// </summary>
    private int time;
    [NonSerialized]
    public static bool windowOpened;
    [NonSerialized]
    public static bool movedCargo;
    [NonSerialized]
    public static bool attackTown;
    [NonSerialized]
    private static TaskManager inst;
    [NonSerialized]
    private static bool townsSolved;
    [NonSerialized]
    private static bool abordageDone;

    public TaskManager()
    {
    }

    static TaskManager()
    {
    }

    public virtual void Awake()
    {
        inst = this;
        time = (int) (UnityEngine.Time.time + 0.5f);
        // Only townsSolved is cleared on Awake. movedCargo, attackTown and abordageDone keep their
        // values across instances.
        townsSolved = false;
    }

    public static void OpenWindow()
    {
        UnityEngine.GameObject windowObject;
        UnityEngine.GameObject hiddenObject;
        int i = 0;
        // Windows are activated before the hide list runs, so an object listed in both arrays ends
        // up inactive.
        UnityEngine.GameObject[] windows = inst.windowToOpen;
        while (i < windows.Length)
        {
            windowObject = windows[i];
            windowObject.SetActive(true);
            i++;
        }
        int hideIndex = 0;
        UnityEngine.GameObject[] hidden = inst.objectToHide;
        while (hideIndex < hidden.Length)
        {
            hiddenObject = hidden[hideIndex];
            hiddenObject.SetActive(false);
            hideIndex++;
        }
    }

    public virtual void Update()
    {
        // Without an active ship, neither the subTask updates nor the timed checks run.
        if (!ShipControl.GetShip()) return;
        // These two subTask updates run on every frame, outside the timer, so subTask shows
        // progress before the timed switch advances the task.
        if (Player.task == 4 && ShipControl.GetShip() && ShipControl.GetShip().HullCondition(true) > 0.95f && ShipControl.GetShip().HullCondition(false) > 0.95f) Player.subTask = 1;
        if (Player.task == 20 && Player.upgrade.Count() > 0 && Player.area < 200) Player.subTask = 1;
        // The task switch needs the timer to have elapsed, the player to be off the sea, the
        // in-game UI to be visible and no fade to be running.
        if (time <= UnityEngine.Time.time && !Player.isSailing && IngameUI.IsVisible() && !MUI_Fade.IsFading())
        {
            // Rescheduling happens before the switch. Tasks up to 16 are checked about every 0.5 s
            // and later ones about every 5 s. For example, 10.8 + 0.5 truncates to 11.
            if (Player.task > 16) time = (int) (UnityEngine.Time.time + 5f); else time = (int) (UnityEngine.Time.time + 0.5f);
            // Tasks 12, 13, 15, 22, 23, 43 and values above 49 have no case, and case 6 does
            // nothing, so those tasks wait here until changed from elsewhere.
            switch (Player.task)
            {
            case 1:
                NextTask();
                break;
            case 2:
                if (Player.area == 101) NextTask();
                break;
            case 3:
                // Task 3 finishes once the hold weighs less than 1. The current ship is then
                // replaced by a new one built from AddShip(304), with its hull lowered by 10 and
                // hullLeft by 15.
                if (ShipControl.GetShip() && ShipControl.GetShip().manifest.hold.GetTotalWeight() < 1)
                {
                    // Gold is topped up to at least 60 before the ship swap.
                    if (Player.GetGold() < 60)
                        Player.SetGold(60);

                    // This reference is taken before SpawnNewShip, so the manifest that RemoveShip
                    // drops is the previous ship's.
                    Ship shipWithCargo = ShipControl.GetShip();
                    Manifest newShipMan = Player.AddShip(304);
                    newShipMan.hull = newShipMan.GetHull() - 10;
                    newShipMan.hullLeft = newShipMan.GetHullLeft() - 15;
                    Player.SpawnNewShip(newShipMan, false);
                    newShipMan.activeShip = true;
                    newShipMan.myName = Trl.Get("tFirstShipName");
                    Player.RemoveShip(shipWithCargo.manifest);
                    Message.Hide();
                    NextTask();
                }
                break;
            case 4:
                if (ShipControl.GetShip() && ShipControl.GetShip().HullCondition(true) > 0.95f && ShipControl.GetShip().HullCondition(false) > 0.95f)
                {
                    Player.GenerateSecondMission();
                    NextTask();
                }
                break;
            case 5:
                if (Player.area > 200) NextTask();
                break;
            case 6:
                break;
            case 7:
                if (Player.area == 101 && ShipControl.GetShip())
                {
                    // Gold plus the cargo's sell value is raised to at least 60. For example, 20
                    // gold and cargo worth 25 give 45, so 15 gold is added.
                    int sellValue = Player.GetGold() + ShipControl.GetShip().manifest.hold.GetTotalSellCargoValue();
                    if (sellValue < 60) Player.AddGold(60 - sellValue);
                    float hMul;
                    // The multiplier is 50 divided by gold above 50 gold, otherwise 1, so it never
                    // exceeds 1. For example, 200 gold gives 0.25.
                    if (Player.GetGold() > 50) hMul = 50 / (float) Player.GetGold(); else hMul = 1;
                    MUI_data.SetFloat(eSlider.heavy_multiplier, hMul);
                    SetTask(8);
                    UnityEngine.Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Player.GetGold(), "  had "), sellValue), " hmul "), hMul));
                }
                break;
            case 8:
                if (IsReadyForBattle())
                {
                    // maxBaseArea is forced to -1 here and on every task 9 check. Task 10 advances
                    // only once it reads 0.
                    Player.maxBaseArea = -1;
                    NextTask();
                }
                break;
            case 9:
                Player.maxBaseArea = -1;
                if (Player.area == 0) NextTask();
                break;
            case 10:
                // Leaving area 0 during task 10 drops back to task 9 without OpenWindow or a
                // sound. Task 9 then advances again on return.
                if (Player.area != 0)
                {
                    Player.task = 9;
                    windowOpened = false;
                }
                else if (Player.maxBaseArea == 0)
                {
                    NextTask();
                }
                break;
            case 11:
                if (Player.area == 0 && !Player.attackingEnemyBase) SetTask(14);
                break;
            case 14:
                // movedCargo is set by MoveCargo whatever the current task is.
                if (Player.area == 0 && movedCargo) SetTask(16);
                break;
            case 16:
                if (townsSolved)
                {
                    Player.GenerateMission(eMission.intercept);
                    NextTask();
                }
                break;
            case 17:
                if (Player.GetGold() >= 300) NextTask();
                break;
            case 18:
                if (Player.maxMap > 0)
                {
                    Player.GenerateMission(eMission.intercept);
                    NextTask();
                }
                break;
            case 19:
                if (Player.GetLevel() > 1 && Player.area < 200) NextTask();
                break;
            case 20:
                if (Player.upgrade.Count() > 0 && Player.area < 200)
                {
                    Player.GenerateMission(eMission.intercept);
                    NextTask();
                    // Clearing the flag on entry to task 21 means only SolveAbordage calls made
                    // during task 21 count. SolveAbordage itself also checks for task 21.
                    abordageDone = false;
                }
                break;
            case 21:
                if (abordageDone && Player.area < 200)
                {
                    SetTask(24);
                    // Reaching task 24 is saved at once.
                    Player.SaveImmediatelyAfterImportantChange();
                }
                break;
            case 27:
                if (attackTown) NextTask();
                break;
            case 26:
                if (Player.maxMap >= 2)
                {
                    // Clearing attackTown when task 27 begins means only AttackTown calls made
                    // during task 27 complete it.
                    attackTown = false;
                    NextTask();
                }
                break;
            case 29:
                if (Player.maxMap >= 3) NextTask();
                break;
            case 31:
                if (Player.maxMap >= 4) NextTask();
                break;
            case 34:
                if (Player.maxMap >= 5) NextTask();
                break;
            case 36:
                if (Player.maxMap >= 6) NextTask();
                break;
            case 39:
                if (Player.maxMap >= 7) NextTask();
                break;
            // From task 24 on, most tasks wait for maxMap or maxBaseArea to reach a threshold, and
            // each threshold is one above the previous one of its kind.
            case 24:
                if (Player.maxBaseArea >= 1) NextTask();
                break;
            case 25:
                if (Player.maxBaseArea >= 2) NextTask();
                break;
            case 28:
                if (Player.maxBaseArea >= 3) NextTask();
                break;
            case 30:
                if (Player.maxBaseArea >= 4) NextTask();
                break;
            case 32:
                if (Player.maxBaseArea >= 5) NextTask();
                break;
            case 33:
                if (Player.maxBaseArea >= 6) NextTask();
                break;
            case 35:
                if (Player.maxBaseArea >= 7) NextTask();
                break;
            case 37:
                if (Player.maxBaseArea >= 8) NextTask();
                break;
            case 38:
                if (Player.maxBaseArea >= 9) NextTask();
                break;
            case 40:
                if (Player.maxBaseArea >= 10) NextTask();
                break;
            case 41:
                if (Player.maxBaseArea >= 11) NextTask();
                break;
            case 42:
                // Task 42 jumps to 44 when the area lies strictly between 100 and 200.
                if (Player.area > 100 && Player.area < 200) SetTask(44);
                break;
            case 44:
                if (Player.maxMap >= 8) NextTask();
                break;
            case 45:
                if (Player.maxBaseArea >= 12) NextTask();
                break;
            case 46:
                if (Player.maxMap >= 9) NextTask();
                break;
            case 47:
                if (Player.maxBaseArea >= 13) NextTask();
                break;
            case 48:
                if (Player.maxMap >= 10) NextTask();
                break;
            case 49:
                if (Player.maxBaseArea >= 14) NextTask();
                break;
            }
        }
    }

    public static void AttackTown()
    {
        if (Player.task == 27) attackTown = true;
    }

    /// <summary>
    /// Unlike SetTask, this path plays no mission-updated sound.
    /// </summary>
    public static void NextTask()
    {
        Player.task++;
        Player.subTask = 0;
        windowOpened = false;
        TaskManager.OpenWindow();
    }

    public static void SetTask(int i)
    {
        Player.task = i;
        Player.subTask = 0;
        windowOpened = false;
        TaskManager.OpenWindow();
        SoundManager.Play(eSoundFX.mission_updated);
    }

    public static void SolveTownsTask()
    {
        townsSolved = true;
    }

    public static void MoveCargo()
    {
        movedCargo = true;
    }

    public static void SolveAbordage()
    {
        if (Player.task == 21) abordageDone = true;
    }

    public static bool IsReadyForBattle()
    {
        Ship ship;
        ship = ShipControl.GetShip();
        // Ready means at least 50 units of ball cargo in the active ship's hold.
        if (ship && ship.manifest.hold.GetCount(eCargo.ball) > 49)
            return true;

        return false;
    }

    public virtual void Main()
    {
    }
}
