/*
 * Runs the partner planning screen with three tabs: a read-only status page, an hourly weekly
 * routine editor, and a gathering setup page where three equipment slots and a destination are
 * chosen before a gather is started. Input arrives two ways: directional and accept handlers
 * registered under input ID 12 in InitKeys, and per-frame polling in Update, which checks modal
 * states in a fixed order (help box, start confirmation, activity dropdown, then normal
 * navigation). Draw renders the active tab and also writes the mouse-hover fields and some focus
 * fields that the next Update reads, so mouse clicks act on what the previous frame drew. Edits go
 * into routine objects taken from the save's SpouseWeekRoutine array and into the shared
 * activeGatherInfo, which PressA hands to StartGather once the player confirms.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
  public class UI_HousekeepingBook : UI_ScreenBase
  {
    /// <summary>
    /// Five empty named routines, rebuilt by every InitForUse call; Update copies one of them hour
    /// by hour into the edited day when the dropdown is accepted in day mode.
    /// </summary>
    List<SimRoutine> templateRoutine = new List<SimRoutine>();
    /// <summary>
    /// Hour row being edited in the Orders tab, kept in 0–23; PressUp and PressDown wrap it (0 up
    /// goes to 23) rather than clamp.
    /// </summary>
    int selectedHour;
    /// <summary>
    /// Routine of the selected weekday, fetched from SpouseWeekRoutine[selectedWeekday] whenever
    /// the weekday changes; its RoutineForHour array is what the Orders tab shows and edits.
    /// </summary>
    SimRoutine routineToEdit;
    SchedulerTab schedulerTab = SchedulerTab.Status;
    /// <summary>
    /// Index into SpouseWeekRoutine, clamped to 0–6 by PressLeft and PressRight.
    /// </summary>
    int selectedWeekday;
    /// <summary>
    /// True while the Orders activity dropdown is open; it blocks left and right and turns up and
    /// down into dropdown navigation.
    /// </summary>
    bool usingDropdown = false;
    /// <summary>
    /// True while the equipment picker overlay is open. It is set only after SetItemCategory has
    /// filled currentItemCategory, which is what lets the picker code index that list.
    /// </summary>
    bool settingEquipslot = false;
    /// <summary>
    /// True while the start-gather confirmation is shown; every directional handler returns early,
    /// and PressA then starts the gather.
    /// </summary>
    bool gatherConfirm = false;
    bool showingHelpInfo = false;
    /// <summary>
    /// Orders mode: true means left and right change the weekday, false means they step the
    /// selected hour's activity. Change it through SetSelectingDay so the control hint text stays
    /// in step.
    /// </summary>
    bool selectingDay = true;
    /// <summary>
    /// Index into dropdownList; while the dropdown is closed it keeps its last value.
    /// </summary>
    int selectedDropdown;
    bool mouseOverDropdown = false;
    bool mouseOverHour = false;
    /// <summary>
    /// Frame counter for the walking footprints drawn while a gather is running; DrawGather resets
    /// it at 100.
    /// </summary>
    int footstepcount = 0;
    /// <summary>
    /// Index into currentItemCategory, or -1 when nothing is highlighted; SetHighlightedEquipment
    /// clamps it to the list.
    /// </summary>
    int highlightedEquipment = -1;
    /// <summary>
    /// Which of the three gather slots (0–2) the picker fills when PressA commits an item.
    /// </summary>
    int highlightedslot = 0;
    /// <summary>
    /// While the picker is open the same value instead chooses between its category row (0) and its
    /// item row (1).
    /// </summary>
    int sectionhighlight = 0; // 0 for equiptment 1 for gather location
    /// <summary>
    /// 0 weapons, 1 tools, 2 food; SetItemCategory clamps to that range.
    /// </summary>
    int itemCategory = 0;
    /// <summary>
    /// Index of the first item shown in the picker row, so column i shows currentItemCategory[i +
    /// itemOffset].
    /// </summary>
    int itemOffset = 0;
    /// <summary>
    /// Null until the first SetItemCategory call; rebuilt from the player's inventory every time
    /// the category changes.
    /// </summary>
    List<PickupableObject> currentItemCategory;
    bool mouseOverEquipThis = false;
    bool mouseOverHelp = false;
    bool mouseOverNext = false;
    bool mouseOverPrevious = false;
    bool mouseOverGatherStart = false;
    /// <summary>
    /// Gather being configured or, when the partner already has one running, the running gather
    /// taken from the save in InitForUse. DrawGather treats a slot value of -1 as empty; other
    /// values are item UniqueIDs.
    /// </summary>
    GatherInfo activeGatherInfo = new GatherInfo();
    /// <summary>
    /// Values are used as ints 0–2: RightTab and LeftTab wrap through them, DrawTabs draws one tab
    /// per name in this order, and a clicked tab index is cast back to this enum, so reordering
    /// changes all of these.
    /// </summary>
    public enum SchedulerTab { Status, Orders, Gather }
    /// <summary>
    /// Tab index under the mouse, rewritten by DrawTabs every frame, -1 when none.
    /// </summary>
    int mouseHoverTab = -1;

    public override string ErrorTitle
    {
      get
      {
        return "Can't plan";
      }
    }

    public override string ErrorMessage
    {
      get
      {
        return "No partner to plan for";
      }
    }

    public UI_HousekeepingBook(PlayerEntity parent) : base(parent)
    {
    }

    /// <summary>
    /// Prepares the screen each time it opens and reports whether it can be used. Key bindings, the
    /// weekday 0 routine, the templates and the gather info are all set up before the partner check
    /// in the return, so they have already run when the result is false. The result is true only
    /// when Partner is not -1 and PermanentSimLookup holds that ID.
    /// </summary>
    public override bool InitForUse()
    {
      if (!base.InitForUse())
      {
        return false;
      }
      // Handlers are registered under ID 12, which Cleanup removes in one call.
      InitKeys();
      routineToEdit = GameStatePlayGame.saveData.PlayerData.SpouseWeekRoutine[0];
      selectedWeekday = 0;
      templateRoutine.Clear();
      templateRoutine.Add(new SimRoutine("Template 1"));
      templateRoutine.Add(new SimRoutine("Template 2"));
      templateRoutine.Add(new SimRoutine("Template 3"));
      templateRoutine.Add(new SimRoutine("Template 4"));
      templateRoutine.Add(new SimRoutine("Template 5"));
      // A running gather is shown as saved, with its progress; otherwise the existing
      // activeGatherInfo object is kept and only its NPC is set, so slot and destination choices
      // already in it remain.
      if (GameStatePlayGame.saveData.PlayerData.IsGatherActive(GameStatePlayGame.saveData.PlayerData.Partner))
      {
        activeGatherInfo = GameStatePlayGame.saveData.PlayerData.GetGather(GameStatePlayGame.saveData.PlayerData.Partner);
      }
      else
      {
        activeGatherInfo.SetNPC(GameStatePlayGame.saveData.PlayerData.Partner);
      }
      return (GameStatePlayGame.saveData.PlayerData.Partner != -1) && (SimManager.PermanentSimLookup.ContainsKey(GameStatePlayGame.saveData.PlayerData.Partner));
    }

    /// <summary>
    /// Binds D-pad and left stick directions to the four Press handlers, the Y and A buttons
    /// directly, and the remappable accept, alternate-use and direction mappings, all under input
    /// ID 12. Direction repeats wait 0.17 and the raw Y and A bindings 0.2; both the raw A button
    /// and the UI_ACCEPT mapping call PressA.
    /// </summary>
    private void InitKeys()
    {
      double addedKeyRepeatWait = 0.17;
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.DPadDown, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressDown));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.DPadUp, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressUp));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.DPadLeft, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressLeft));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.DPadRight, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressRight));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, MonoProtoFramework.StickDirection.DOWN, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressDown));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, MonoProtoFramework.StickDirection.UP, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressUp));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, MonoProtoFramework.StickDirection.LEFT, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressLeft));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, MonoProtoFramework.StickDirection.RIGHT, KeyBindingType.JUST_DOWN, addedKeyRepeatWait), new Action(PressRight));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.Y, KeyBindingType.JUST_DOWN, 0.2), new Action(PressGather));
      BaseGame.inputManager.AddKeyAction(new KeyBinding(12, Buttons.A, KeyBindingType.JUST_DOWN, 0.2), new Action(PressA));
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.UI_ACCEPT, KeyBindingType.JUST_DOWN, new Action(PressA), addedKeyRepeatWait);
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.GAME_ALT_USE, KeyBindingType.JUST_DOWN, new Action(PressGather), addedKeyRepeatWait);
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.UI_DOWN, KeyBindingType.JUST_DOWN, new Action(PressDown), addedKeyRepeatWait);
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.UI_UP, KeyBindingType.JUST_DOWN, new Action(PressUp), addedKeyRepeatWait);
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, new Action(PressLeft), addedKeyRepeatWait);
      GameStatePlayGame.keybindings.SetInputManagerAction(12, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, new Action(PressRight), addedKeyRepeatWait);
    }

    /// <summary>
    /// Base cleanup runs first, then every key action registered with ID 12 in InitKeys is removed,
    /// so the Press handlers no longer fire after the screen closes.
    /// </summary>
    public override void Cleanup()
    {
      base.Cleanup();
      BaseGame.inputManager.RemoveAllKeyActionsForID(12);
    }

    /// <summary>
    /// Accept in the Gather tab, resolved in priority order: a pending confirmation starts the
    /// gather; otherwise, with the equipment section focused and the picker closed, it loads the
    /// item list for the current category and opens the picker; otherwise, with the picker open, it
    /// closes it and writes the highlighted item's UniqueID into the slot chosen by
    /// highlightedslot. The last two cases are skipped while a gather is running, and nothing
    /// happens in other tabs.
    /// </summary>
    private void PressA()
    {
      if ((schedulerTab == SchedulerTab.Gather) && (gatherConfirm))
      {
        // StartGather receives the activeGatherInfo object; the flag is cleared so the dialog
        // closes.
        GameStatePlayGame.saveData.PlayerData.StartGather(activeGatherInfo);
        gatherConfirm = false;
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (sectionhighlight == 0) && (!settingEquipslot) && (!IsSelectedGatherActive()))
      {
        // SetItemCategory must run before the flag is set: it fills currentItemCategory, which
        // every picker branch indexes.
        SetItemCategory(itemCategory);
        settingEquipslot = true;
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (settingEquipslot) && (!IsSelectedGatherActive()))
      {
        // Focus returns to the slot row and the picker closes even when no valid item is
        // highlighted; the assignment below needs highlightedEquipment within 0..Count-1, so for
        // example -1 on an empty category assigns nothing.
        sectionhighlight = 0;
        settingEquipslot = false;
        if ((currentItemCategory.Count > highlightedEquipment) && (highlightedEquipment > -1))
        {
          // Slot index 0, 1 or 2 maps to Slot1, Slot2 or Slot3; any other value leaves all slots
          // as they were.
          switch (highlightedslot)
          {
            case 0:
              activeGatherInfo.Slot1 = currentItemCategory[highlightedEquipment].UniqueID;
              break;
            case 1:
              activeGatherInfo.Slot2 = currentItemCategory[highlightedEquipment].UniqueID;
              break;
            case 2:
              activeGatherInfo.Slot3 = currentItemCategory[highlightedEquipment].UniqueID;
              break;
            default:
              return;
          }
        }
      }
    }

    /// <summary>
    /// Only arms the confirmation dialog, and only in the Gather tab while the partner has no
    /// running gather; PressA, or the Yes choice polled in Update, does the actual start.
    /// </summary>
    private void PressGather()
    {
      if ((schedulerTab == SchedulerTab.Gather) && (!GameStatePlayGame.saveData.PlayerData.IsGatherActive(GameStatePlayGame.saveData.PlayerData.Partner)) && (!gatherConfirm))
      {
        gatherConfirm = true;
      }
    }

    /// <summary>
    /// Right step for every mode, blocked while the dropdown or confirmation is open. Orders: moves
    /// to the next weekday (clamped at 6) or advances the selected hour's activity. Gather, when no
    /// gather is running: moves the picker highlight, the slot, or the destination, depending on
    /// which part is focused.
    /// </summary>
    private void PressRight()
    {
      if ((usingDropdown) || (gatherConfirm))
      {
        return;
      }
      if (schedulerTab == SchedulerTab.Orders)
      {
        if (selectingDay)
        {
          selectedWeekday++;
          if (selectedWeekday > 6)
          {
            selectedWeekday = 6;
          }
          // routineToEdit is re-fetched so the hour list and later edits follow the newly selected
          // day.
          routineToEdit = GameStatePlayGame.saveData.PlayerData.SpouseWeekRoutine[selectedWeekday];
        }
        else
        {
          // Steps forward through NONE, SLEEP, GOHOME, GARDEN, RELAX, EAT, FARMING, WALK,
          // GET_HONEY, PETS, OFFERING, COOK, MILKCOW and back to NONE, the same order as the
          // dropdown list. GETUP, OPENSHOP, WORK, TAVERN, PLAY, STUDY, SHOPPING, HOUSE and any
          // other value are left unchanged, so an hour holding one of them can only be changed
          // through the dropdown.
          switch (routineToEdit.RoutineForHour[selectedHour])
          {
            case SimActivity.GETUP:
              break;
            case SimActivity.OPENSHOP:
              break;
            case SimActivity.WORK:
              break;
            case SimActivity.TAVERN:
              break;
            case SimActivity.PLAY:
              break;
            case SimActivity.STUDY:
              break;
            case SimActivity.SHOPPING:
              break;
            case SimActivity.HOUSE:
              break;
            case SimActivity.NONE:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.SLEEP;
              break;
            case SimActivity.SLEEP:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GOHOME;
              break;
            case SimActivity.GOHOME:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GARDEN;
              break;
            case SimActivity.GARDEN:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.RELAX;
              break;
            case SimActivity.RELAX:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.EAT;
              break;
            case SimActivity.EAT:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.FARMING;
              break;
            case SimActivity.FARMING:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.WALK;
              break;
            case SimActivity.WALK:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GET_HONEY;
              break;
            case SimActivity.GET_HONEY:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.PETS;
              break;
            case SimActivity.PETS:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.OFFERING;
              break;
            case SimActivity.OFFERING:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.COOK;
              break;
            case SimActivity.COOK:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.MILKCOW;
              break;
            case SimActivity.MILKCOW:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.NONE;
              break;
            default:
              break;
          }
        }
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (!IsSelectedGatherActive()))
      {
        if (settingEquipslot)
        {
          // SetHighlightedEquipment clamps the new index and scrolls itemOffset to keep it
          // visible.
          SetHighlightedEquipment(highlightedEquipment + 1);
        }
        else if (sectionhighlight == 0)
        {
          // Clamped to the three slots 0–2, with no wrap.
          highlightedslot++;
          if (highlightedslot > 2)
          {
            highlightedslot = 2;
          }
        }
        else
        {
          // Clamped to the last index of allGatherLocations; the matching left step clamps at 0.
          activeGatherInfo.GatherLocation++;
          if (activeGatherInfo.GatherLocation > (GameStatePlayGame.balance.gatherBalance.allGatherLocations.Count - 1))
          {
            activeGatherInfo.GatherLocation = GameStatePlayGame.balance.gatherBalance.allGatherLocations.Count - 1;
          }
        }
      }
    }

    /// <summary>
    /// Clamps newvalue into currentItemCategory, then scrolls the picker so the result lies within
    /// itemOffset..itemOffset + GetOnscreenItems(). Example with GetOnscreenItems() returning 5,
    /// itemOffset 0 and 10 items: moving to 7 sets itemOffset to 2, showing items 2–7; moving back
    /// to 1 then sets itemOffset to 1. On an empty list a value of 0 or more gives -1 (Count - 1)
    /// and a negative value gives 0; HasValidHighlightedEquipment rejects both.
    /// </summary>
    private void SetHighlightedEquipment(int newvalue)
    {
      if (newvalue > currentItemCategory.Count - 1)
      {
        highlightedEquipment = currentItemCategory.Count - 1;
      }
      else if (newvalue < 0)
      {
        highlightedEquipment = 0;
      }
      else
      {
        highlightedEquipment = newvalue;
      }
      if (highlightedEquipment < itemOffset)
      {
        itemOffset = highlightedEquipment;
      }
      else if (highlightedEquipment > itemOffset + GetOnscreenItems())
      {
        itemOffset = highlightedEquipment - GetOnscreenItems();
      }
    }

    /// <summary>
    /// Clamps the category to 0–2, reloads currentItemCategory from the player's inventory with the
    /// matching filter, resets scrolling to the start, and reclamps the old highlight against the
    /// new list, so it keeps its position where the new list is long enough. Example: highlight 4
    /// moving to a category with 3 items becomes 2.
    /// </summary>
    private void SetItemCategory(int newvalue)
    {
      if (newvalue > 2)
      {
        itemCategory = 2;
      }
      else if (newvalue < 0)
      {
        itemCategory = 0;
      }
      else
      {
        itemCategory = newvalue;
      }
      currentItemCategory = GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(GetItemCategoryFilter(), true);
      itemOffset = 0;
      SetHighlightedEquipment(highlightedEquipment);
    }

    /// <summary>
    /// Maps the stored category to the inventory filter; EQUIPMENT is returned only for a value
    /// outside 0–2, which SetItemCategory does not store.
    /// </summary>
    private FilterForItems GetItemCategoryFilter()
    {
      switch (itemCategory)
      {
        case 0:
          return FilterForItems.WEAPONS;
        case 1:
          return FilterForItems.GATHEREQUIP;
        case 2:
          return FilterForItems.COOKED;
        default:
          return FilterForItems.EQUIPMENT;
      }
    }

    /// <summary>
    /// Mirror of PressRight: previous weekday clamped at 0, activity stepped backwards through the
    /// same cycle (NONE goes to MILKCOW), and the Gather picker highlight, slot or destination
    /// moved left with clamping at 0.
    /// </summary>
    private void PressLeft()
    {
      if ((usingDropdown) || (gatherConfirm))
      {
        return;
      }
      if (schedulerTab == SchedulerTab.Orders)
      {
        if (selectingDay)
        {
          selectedWeekday--;
          if (selectedWeekday < 0)
          {
            selectedWeekday = 0;
          }
          routineToEdit = GameStatePlayGame.saveData.PlayerData.SpouseWeekRoutine[selectedWeekday];
        }
        else
        {
          // Each case reverses the matching case in PressRight, so a left press followed by a
          // right press restores the original activity; the same eight activities are left
          // untouched.
          switch (routineToEdit.RoutineForHour[selectedHour])
          {
            case SimActivity.GETUP:
              break;
            case SimActivity.OPENSHOP:
              break;
            case SimActivity.WORK:
              break;
            case SimActivity.TAVERN:
              break;
            case SimActivity.PLAY:
              break;
            case SimActivity.STUDY:
              break;
            case SimActivity.SHOPPING:
              break;
            case SimActivity.HOUSE:
              break;
            case SimActivity.NONE:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.MILKCOW;
              break;
            case SimActivity.SLEEP:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.NONE;
              break;
            case SimActivity.GOHOME:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.SLEEP;
              break;
            case SimActivity.GARDEN:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GOHOME;
              break;
            case SimActivity.RELAX:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GARDEN;
              break;
            case SimActivity.EAT:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.RELAX;
              break;
            case SimActivity.FARMING:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.EAT;
              break;
            case SimActivity.WALK:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.FARMING;
              break;
            case SimActivity.GET_HONEY:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.WALK;
              break;
            case SimActivity.PETS:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.GET_HONEY;
              break;
            case SimActivity.OFFERING:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.PETS;
              break;
            case SimActivity.COOK:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.OFFERING;
              break;
            case SimActivity.MILKCOW:
              routineToEdit.RoutineForHour[selectedHour] = SimActivity.COOK;
              break;
            default:
              break;
          }
        }
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (!IsSelectedGatherActive()))
      {
        if (settingEquipslot)
        {
          SetHighlightedEquipment(highlightedEquipment - 1);
        }
        else if (sectionhighlight == 0)
        {
          highlightedslot--;
          if (highlightedslot < 0)
          {
            highlightedslot = 0;
          }
        }
        else
        {
          activeGatherInfo.GatherLocation--;
          if (activeGatherInfo.GatherLocation < 0)
          {
            activeGatherInfo.GatherLocation = 0;
          }
        }
      }
    }

    /// <summary>
    /// Up is not blocked by the dropdown because it navigates it: the dropdown index clamps at 0,
    /// the hour row wraps from 0 to 23 in hour mode, and nothing moves in day mode. In Gather it
    /// moves focus from the lower section (the destination, or the picker's item row) to the upper
    /// one.
    /// </summary>
    private void PressUp()
    {
      if (gatherConfirm)
      {
        return;
      }
      if (schedulerTab == SchedulerTab.Orders)
      {
        if (usingDropdown)
        {
          selectedDropdown--;
          if (selectedDropdown < 0)
          {
            selectedDropdown = 0;
          }
        }
        else if (!selectingDay)
        {
          selectedHour--;
          if (selectedHour < 0)
          {
            selectedHour = 23;
          }
        }
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (sectionhighlight == 1))
      {
        sectionhighlight = 0;
      }
    }

    /// <summary>
    /// Mirrors PressUp: the dropdown index clamps at the last entry, hours wrap from 23 to 0, and
    /// Gather focus moves from section 0 to section 1.
    /// </summary>
    private void PressDown()
    {
      if (gatherConfirm)
      {
        return;
      }
      if (schedulerTab == SchedulerTab.Orders)
      {
        if (usingDropdown)
        {
          selectedDropdown++;
          if (selectedDropdown >= dropdownList.Count)
          {
            selectedDropdown = dropdownList.Count - 1;
          }
        }
        else if (!selectingDay)
        {
          selectedHour++;
          if (selectedHour > 23)
          {
            selectedHour = 0;
          }
        }
      }
      else if ((schedulerTab == SchedulerTab.Gather) && (sectionhighlight == 0))
      {
        sectionhighlight = 1;
      }
    }

    /// <summary>
    /// Per-frame input polling after CommonUpdate. The help toggle is checked first, then exactly
    /// one modal branch runs: help box, start confirmation, activity dropdown, or normal
    /// navigation. Mouse clicks use hover fields written by the previous Draw, such as
    /// mouseOverNext, mouseoverSlot and mouseHoverTab.
    /// </summary>
    internal override void Update()
    {
      CommonUpdate();
      // The help key or a click on the help indicator toggles help, but only on the Gather tab,
      // the only tab that draws the help box.
      if ((GameStatePlayGame.WasHelpKeyPressed()) || ((mouseOverHelp) && (GameStatePlayGame.IsPrimaryMouseButtonClicked())))
      {
        if (schedulerTab == SchedulerTab.Gather)
        {
          showingHelpInfo = !showingHelpInfo;
        }
      }
      if (showingHelpInfo)
      {
        // Set on every frame the help box is open; the box closes on exit or accept.
        BaseGame.inputManager.SuspendKeysForFrame = true;
        if ((IsExitKeyPressed()) || (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)))
        {
          showingHelpInfo = false;
        }
      }
      else if (gatherConfirm)
      {
        // Cancelling leaves the gather unstarted; Y or the Yes box go through PressA, whose first
        // branch starts the gather because gatherConfirm is still set. inYesBox and inNoBox are
        // written when DrawGather draws the dialog.
        if ((BaseGame.WasButtonPressed(Buttons.B)) || (BaseGame.WasKeyPressed(Keys.Escape, false)) || (BaseGame.WasButtonPressed(Buttons.Back)) || (BaseGame.WasKeyPressed(Keys.N, false)) || ((GameStatePlayGame.IsPrimaryMouseButtonClicked()) && (inNoBox)))
        {
          gatherConfirm = false;
        }
        if ((BaseGame.WasKeyPressed(Keys.Y, false)) || ((GameStatePlayGame.IsPrimaryMouseButtonClicked()) && (inYesBox)))
        {
          PressA();
        }
      }
      else if (usingDropdown)
      {
        if (IsExitKeyPressed())
        {
          usingDropdown = false;
        }
        // Accepting in day mode overwrites every hour with the template at selectedDropdown; in
        // hour mode only the selected hour gets the chosen activity. Either way the dropdown
        // closes.
        if ((mouseOverDropdown && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)))
        {
          if (selectingDay)
          {
            for (int i = 0; i < routineToEdit.RoutineForHour.Length; i++)
            {
              routineToEdit.RoutineForHour[i] = templateRoutine[selectedDropdown].RoutineForHour[i];
            }
          }
          else
          {
            // GetSimActivityFromDropdown turns the highlighted name back into an activity.
            routineToEdit.RoutineForHour[selectedHour] = GetSimActivityFromDropdown();
          }
          usingDropdown = false;
        }
      }
      else
      {
        // An exit press first closes the equipment picker; only an exit with the picker closed
        // finishes the screen.
        if (IsExitKeyPressed())
        {
          if (settingEquipslot)
          {
            settingEquipslot = false;
          }
          else
          {
            Finished = true;
          }
        }
        // X toggles between day and hour mode in Orders; SetSelectingDay also relabels the hint.
        if ((BaseGame.WasKeyPressed(Keys.X, false)) || (BaseGame.WasButtonPressed(Buttons.X)))
        {
          if (schedulerTab == SchedulerTab.Orders)
          {
            SetSelectingDay(!selectingDay);
          }
        }
        if (schedulerTab == SchedulerTab.Orders)
        {
          // Opens the activity dropdown; SetupDropdown returns at once in day mode. The hour click
          // counts only for mouse users (LastUsedController false).
          if ((GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)) || (BaseGame.WasButtonPressed(Buttons.A)) || ((mouseOverHour) && (GameStatePlayGame.IsPrimaryMouseButtonClicked()) && (!BaseGame.LastUsedController)))
          {
            SetupDropdown();
          }
        }
        if (BaseGame.WasKeyPressed(Keys.Tab, false))
        {
          if (BaseGame.IsShiftDown())
          {
            LeftTab();
          }
          else
          {
            RightTab();
          }
        }
        // Clicking a day box selects that weekday, reloads routineToEdit and returns to day mode.
        if ((mouseOverDay != -1) && (GameStatePlayGame.IsPrimaryMouseButtonClicked()) && (!BaseGame.LastUsedController))
        {
          selectedWeekday = mouseOverDay;
          routineToEdit = GameStatePlayGame.saveData.PlayerData.SpouseWeekRoutine[selectedWeekday];
          SetSelectingDay(true);
        }
        if (BaseGame.WasButtonPressed(Buttons.LeftShoulder))
        {
          LeftTab();
        }
        if (BaseGame.WasButtonPressed(Buttons.RightShoulder))
        {
          RightTab();
        }
        // Gather-tab click routing. While the picker is open with its category row focused, the
        // arrows change category through RightTab or LeftTab; otherwise they go through PressRight
        // or PressLeft like the keys. A slot click uses PressA to open the picker, an item click
        // focuses the item row and uses PressA to commit it (DrawEquippingSlot made it the
        // highlight when the mouse moved onto it), and the start hint arms the confirmation.
        if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
        {
          if (schedulerTab == SchedulerTab.Gather)
          {
            if (mouseOverNext)
            {
              if (settingEquipslot)
              {
                if (sectionhighlight == 0)
                {
                  RightTab();
                }
                else
                {
                  PressRight();
                }
              }
              else
              {
                PressRight();
              }
            }
            if (mouseOverPrevious)
            {
              if (settingEquipslot)
              {
                if (sectionhighlight == 0)
                {
                  LeftTab();
                }
                else
                {
                  PressLeft();
                }
              }
              else
              {
                PressLeft();
              }
            }
            if (mouseoverSlot != -1)
            {
              PressA();
            }
            if (mouseOverEquipment != -1)
            {
              sectionhighlight = 1;
              PressA();
            }
            if ((mouseOverEquipThis) && (settingEquipslot))
            {
              PressA();
            }
            if (mouseOverGatherStart)
            {
              PressGather();
            }
          }
          // A tab click switches tabs by casting the hovered index; this is checked on every tab.
          if (mouseHoverTab != -1)
          {
            schedulerTab = (SchedulerTab)mouseHoverTab;
          }
        }
      }
    }

    /// <summary>
    /// Translates the selected dropdown string back into an activity; a name not listed gives NONE.
    /// The strings must match those added in SetupDropdown.
    /// </summary>
    private SimActivity GetSimActivityFromDropdown()
    {
      switch (dropdownList[selectedDropdown])
      {
        case "NONE": return SimActivity.NONE;
        case "SLEEP": return SimActivity.SLEEP;
        case "GOHOME": return SimActivity.GOHOME;
        case "GARDEN": return SimActivity.GARDEN;
        case "RELAX": return SimActivity.RELAX;
        case "EAT": return SimActivity.EAT;
        case "FARMING": return SimActivity.FARMING;
        case "WALK": return SimActivity.WALK;
        case "GET_HONEY": return SimActivity.GET_HONEY;
        case "PETS": return SimActivity.PETS;
        case "OFFERING": return SimActivity.OFFERING;
        case "COOK": return SimActivity.COOK;
        case "MILKCOW": return SimActivity.MILKCOW;

      }
      return SimActivity.NONE;
    }

    /// <summary>
    /// Activity names for the hour dropdown, rebuilt by each SetupDropdown call.
    /// </summary>
    List<string> dropdownList = new List<string>();
    /// <summary>
    /// Opens the hour dropdown (not in day mode), fills the 13 activity names in the same order as
    /// the left/right cycle, and preselects the entry matching the hour's current activity. The
    /// loop leaves selectedDropdown at the matching index, e.g. 5 for EAT; if the hour holds an
    /// activity not in the list, such as WORK, the loop runs out and leaves it at 12, the last
    /// entry.
    /// </summary>
    private void SetupDropdown()
    {
      if (selectingDay)
      {
        return;
      }
      usingDropdown = true;
      dropdownList.Clear();
      selectedDropdown = 0;
      dropdownList.Add("NONE");
      dropdownList.Add("SLEEP");
      dropdownList.Add("GOHOME");
      dropdownList.Add("GARDEN");
      dropdownList.Add("RELAX");
      dropdownList.Add("EAT");
      dropdownList.Add("FARMING");
      dropdownList.Add("WALK");
      dropdownList.Add("GET_HONEY");
      dropdownList.Add("PETS");
      dropdownList.Add("OFFERING");
      dropdownList.Add("COOK");
      dropdownList.Add("MILKCOW");
      for (int i = 0; i < dropdownList.Count; i++)
      {
        selectedDropdown = i;
        if (routineToEdit.RoutineForHour[selectedHour] == GetSimActivityFromDropdown())
        {
          break;
        }
      }
    }

    /// <summary>
    /// Picker open: next item category, clamped at food. Otherwise next tab, wrapping from Gather
    /// (2 + 1 = 3) back to Status.
    /// </summary>
    private void RightTab()
    {
      if (settingEquipslot)
      {
        SetItemCategory(itemCategory + 1);
      }
      else
      {
        int next = (int)schedulerTab + 1;
        schedulerTab = next < 3 ? (SchedulerTab)next : SchedulerTab.Status;
      }
    }

    /// <summary>
    /// Picker open: previous item category, clamped at weapons. Otherwise previous tab, wrapping
    /// from Status (0 - 1 = -1) to Gather.
    /// </summary>
    private void LeftTab()
    {
      if (settingEquipslot)
      {
        SetItemCategory(itemCategory - 1);
      }
      else
      {
        int next = (int)schedulerTab - 1;
        schedulerTab = next < 0 ? SchedulerTab.Gather : (SchedulerTab)next;
      }
    }

    /// <summary>
    /// Horizontal spacing in pixels between picker item columns, shared by DrawEquippingSlot and
    /// GetOnscreenItems so the drawn columns and the scroll window agree.
    /// </summary>
    int gap = 78;
    /// <summary>
    /// Hover indices written during DrawGather, DrawEquippingSlot and DrawOrders and read by the
    /// next Update; -1 means nothing is hovered.
    /// </summary>
    int mouseoverSlot = -1;
    int mouseOverEquipment = -1;
    int mouseOverDay = -1;
    /// <summary>
    /// Draws both ledger pages, the tab strip, then only the active tab's page. The left page is
    /// drawn at twice the sprite's source size; the right page uses the same sprite through a
    /// helper.
    /// </summary>
    internal override void Draw(BaseGame game)
    {
      Point drawSize = BaseGame.allSprites.sprites[5274].sourceSize * new Point(2);
      game.DrawSprite(BaseGame.allSprites.sprites[5274], new Rectangle(UIPositionManager.Ledger_BookLeft.OnScreenPosition, drawSize), Color.White, true);
      UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5274, UIPositionManager.Ledger_BookRight.OnScreenPosition);
      DrawTabs(game);
      switch (schedulerTab)
      {
        case SchedulerTab.Status:
          DrawStatus(game);
          break;
        case SchedulerTab.Orders:
          DrawOrders(game);
          break;
        case SchedulerTab.Gather:
          DrawGather(game);
          break;
      }
    }

    /// <summary>
    /// Draws one tab per SchedulerTab name at x 80, 230 and 380 (150 apart), raises the active tab
    /// and records its position for the heading, and sets mouseHoverTab when a mouse user's cursor
    /// is above y 100 and within a tab's drawn width.
    /// </summary>
    private void DrawTabs(BaseGame game)
    {
      int drawpos = 80;
      int padding = 70;
      Point headerSize = default(Point);
      mouseHoverTab = -1;
      List<string> toolnames = UtilityFunctions.GetEnumValueList(typeof(SchedulerTab));
      int gatherSpriteLocalOffset = 6184;
      for (int i = 0; i < toolnames.Count; i++)
      {
        // The frame index is the offset plus i, folded back by 6 once i reaches 6; with three tabs
        // i stays 0–2, so the frames are 6184, 6185 and 6186.
        int framei = gatherSpriteLocalOffset + i < (gatherSpriteLocalOffset + 0x6) ? gatherSpriteLocalOffset + i : gatherSpriteLocalOffset + i - 6;
        Point drawnsize = UI_Helpers.DrawSpriteAndGetDrawnSize(game, framei, new Point(drawpos, padding - 26));
        if ((int)schedulerTab == i)
        {
          headerSize.X = drawpos + 42;
          headerSize.Y = 18;
          // The active tab gets a second draw of its frame 28 pixels higher (padding - 54 against
          // padding - 26) and 14 pixels shorter.
          SpriteSheets.DrawFrame(framei, SpriteTypes.Standard, new Rectangle(new Point(drawpos, padding - 54), drawnsize - new Point(0, 14)), Color.White, 0f, null, SpriteEffects.None, SeasonEnum.NONE, true, null, false, new Rectangle(0, 0, 0, 7));
        }
        if ((!BaseGame.LastUsedController) && ((BaseGame.mouseInput.MousePosition.Y < padding + 30) && (BaseGame.mouseInput.MousePosition.X > drawpos) && (BaseGame.mouseInput.MousePosition.X < drawpos + drawnsize.X)))
        {
          mouseHoverTab = i;
        }
        drawpos += 150;
      }
      // headerSize is filled only for the active tab, placing the heading 42 pixels right of that
      // tab's x.
      UI_Helpers.DrawHeading(game, schedulerTab.ToString(), headerSize, gatherSpriteLocalOffset + 6);
      if (BaseGame.LastUsedController)
      {
        // Shoulder-button hints for tab switching; after the loop drawpos is 530, so RB sits at x
        // 630.
        UI_Helpers.DrawMiniBox(game, "LB", new Point(5, padding - 40), false);
        UI_Helpers.DrawMiniBox(game, "RB", new Point(drawpos + 100, padding - 40), false);
      }
    }

    /// <summary>
    /// Status page: portrait, name, age, birthday, and friendship text with its heart down the left
    /// in rows 50 pixels apart, 80 more before the stats; on the right three placeholder trait
    /// lines and three liked and three hated items. The partner is looked up by the save's Partner
    /// ID, which InitForUse requires to be in PermanentSimLookup.
    /// </summary>
    private void DrawStatus(BaseGame game)
    {
      int xpos = 80;
      int ypos = 180;
      int yspace = 50;
      ScriptSim_NPC npcDisplay = SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner] as ScriptSim_NPC;
      npcDisplay.AnimComp.EditorDraw(game, new Rectangle(UIPositionManager.Planner_SelectedWorkerPortrait.OnScreenPosition, npcDisplay.moveComp.Location.Size), npcDisplay.UniqueID, false);
      game.DrawStyledString(npcDisplay.Name, new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      ypos += yspace;
      game.DrawStyledString(npcDisplay.GetCurrentAge() + " years old", new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      ypos += yspace;
      game.DrawStyledString(npcDisplay.GetInfo(InfoType.BIRTHDAY), new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      ypos += yspace;
      UI_NPCStatus.DrawOpinionHeart(game, new Point(xpos + 150, ypos), npcDisplay.Opinion.GetRatingProgress());
      game.DrawStyledString(npcDisplay.Opinion.GetFriendshipRatingContext(), new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      ypos += 80;

      ypos = DrawStats(game, ypos);

      xpos = UIPositionManager.Planner_RightContent.OnScreenPosition.X;
      ypos = UIPositionManager.Planner_RightContent.OnScreenPosition.Y;

      game.DrawStyledString("Traits", new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      game.DrawStyledString("???", new Vector2(xpos, ypos + 50), TextStyleEnum.MEDIUM_LINE_WRAP);
      game.DrawStyledString("???", new Vector2(xpos, ypos + 100), TextStyleEnum.MEDIUM_LINE_WRAP);
      game.DrawStyledString("???", new Vector2(xpos, ypos + 150), TextStyleEnum.MEDIUM_LINE_WRAP);

      xpos += 120;
      game.DrawStyledString("Likes", new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      // Likes and Hates are indexed 0–2, so each preset needs at least three entries; IDs missing
      // from FullItemLookup draw nothing.
      DrawItemSprite(game, xpos, ypos + 50, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Likes[0]);
      DrawItemSprite(game, xpos, ypos + 100, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Likes[1]);
      DrawItemSprite(game, xpos, ypos + 150, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Likes[2]);

      xpos += 120;
      game.DrawStyledString("Hates", new Vector2(xpos, ypos), TextStyleEnum.MEDIUM_LINE_WRAP);
      DrawItemSprite(game, xpos, ypos + 50, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Hates[0]);
      DrawItemSprite(game, xpos, ypos + 100, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Hates[1]);
      DrawItemSprite(game, xpos, ypos + 150, NPCInfoManager.InfoPresets[npcDisplay.NPCInfoPreset].Hates[2]);
    }

    /// <summary>
    /// Draws an item's sprite only when its ID is in FullItemLookup, so an unknown ID leaves an
    /// empty cell.
    /// </summary>
    private static void DrawItemSprite(BaseGame game, int xpos, int ypos, int itemID)
    {
      if (LootManager.FullItemLookup.ContainsKey(itemID))
      {
        UI_Helpers.DrawExpandedSprite(game, LootManager.FullItemLookup[itemID].spriteIdx, new Point(xpos, ypos), Color.White);
      }
    }

    /// <summary>
    /// Shows the partner's stats in two columns, five rows 30 pixels apart, using a temporary
    /// Employee built from the partner ID with stamina filled to its maximum before any value is
    /// read. Returns the y of the last row, not the space below it: starting at 410 it returns 530.
    /// </summary>
    internal static int DrawStats(BaseGame game, int ypos)
    {
      Employee employee = new Employee() { UID = GameStatePlayGame.saveData.PlayerData.Partner };
      employee.CurrentStamina = employee.GetMaxStamina();
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Charm", employee.GetCharm(), false, false);
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Speed", employee.GetSpeed(), false, false); ypos += 30;
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Stamina", employee.GetStamina(), false, false);
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Accuracy", employee.GetAccuracy(), false, false); ypos += 30;
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Strength", employee.GetStrength(), false, false);
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Constitution", employee.GetConstitution(), false, false); ypos += 30;
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Intellience", employee.GetIntelligence(), false, false);
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Toughness", employee.GetToughness(), false, false); ypos += 30;
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Barter", employee.GetBarter(), false, false);
      UI_LedgerBase.DrawStat(game, UIPositionManager.Planner_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Virility", employee.GetVirility(), false, false);
      return ypos;
    }

    /// <summary>
    /// True when the save has a running gather for the partner; DrawGather and the Gather input
    /// handlers use it to lock the setup.
    /// </summary>
    private bool IsSelectedGatherActive()
    {
      return GameStatePlayGame.saveData.PlayerData.IsGatherActive(GameStatePlayGame.saveData.PlayerData.Partner);
    }

    /// <summary>
    /// Gather page: stats, the three equipment slots, the destination chooser with difficulty
    /// stars, the start hint, and a progress box, then the picker overlay, confirmation dialog or
    /// help box on top. Each box switches to the paper style while a gather is running. Along the
    /// way it writes hover fields and, when the mouse has moved, focus fields, which Update reads
    /// on the next frame.
    /// </summary>
    private void DrawGather(BaseGame game)
    {
      int yPos = 410;
      yPos = DrawStats(game, yPos);

      UI_Helpers.DrawMiniBox(game, "Equipment", UIPositionManager.GatheringEquipmentHeader.OnScreenPosition, false);
      UI_TileBox equipBox = new UI_TileBox(UIPositionManager.GatheringEquipmentBox.OnScreenRect, IsSelectedGatherActive() ? GameStatePlayGame.PaperTileBoxSource : ((sectionhighlight == 0) || (settingEquipslot)) ? GameStatePlayGame.HiLightGreenTileBoxSource : GameStatePlayGame.LightGreenTileBoxSource);
      equipBox.Draw(game);
      if (!BaseGame.LastUsedController)
      {
        // Focus follows the mouse only after it moves, so a resting cursor does not take focus set
        // by keys or pad; hover over the box is ignored while the picker is open.
        if ((equipBox.Location.Intersects(BaseGame.mouseInput.MousePosition)) && (!settingEquipslot))
        {
          if (BaseGame.mouseInput.HasMouseLocationChanged(false))
          {
            sectionhighlight = 0;
          }
        }
      }
      // Reset every frame so a click counts only when this frame's draw found the cursor over a
      // slot or item.
      mouseoverSlot = -1;
      mouseOverEquipment = -1;
      // Three slots 100 pixels apart; each item sprite below is drawn 16 pixels into its slot, at
      // x offsets 16, 116 and 216.
      for (int slot = 0; slot < 3; slot++)
      {
        if (UI_Helpers.DrawSpriteIsMouseOver(game, 6317, UIPositionManager.GatheringSlotStart.OnScreenPosition + new Point(100 * slot, 0), Color.White) && !settingEquipslot)
        {
          mouseoverSlot = slot;
          if (BaseGame.mouseInput.HasMouseLocationChanged(false))
          {
            highlightedslot = slot;
          }
        }
        if ((sectionhighlight == 0) && (highlightedslot == slot) && (!IsSelectedGatherActive()))
        {
          UI_Helpers.DrawItemSelectHighlight(game, UIPositionManager.GatheringSlotStart.OnScreenPosition + new Point(slot * 100 - 2, 0) + new Point(40), new Point(40), true, 3426);
        }
      }
      // Only IDs other than -1 and found in FullItemLookup are drawn, so an empty or unknown slot
      // stays blank.
      if ((activeGatherInfo.Slot1 != -1) && (LootManager.FullItemLookup.ContainsKey(activeGatherInfo.Slot1)))
      {
        LootManager.FullItemLookup[activeGatherInfo.Slot1].DrawInventorySprite(game, UIPositionManager.GatheringSlotStart.OnScreenPosition + new Point(16, 16));
      }
      if ((activeGatherInfo.Slot2 != -1) && (LootManager.FullItemLookup.ContainsKey(activeGatherInfo.Slot2)))
      {
        LootManager.FullItemLookup[activeGatherInfo.Slot2].DrawInventorySprite(game, UIPositionManager.GatheringSlotStart.OnScreenPosition + new Point(116, 16));
      }
      if ((activeGatherInfo.Slot3 != -1) && (LootManager.FullItemLookup.ContainsKey(activeGatherInfo.Slot3)))
      {
        LootManager.FullItemLookup[activeGatherInfo.Slot3].DrawInventorySprite(game, UIPositionManager.GatheringSlotStart.OnScreenPosition + new Point(216, 16));
      }
      UI_Helpers.DrawMiniBox(game, "Destination", UIPositionManager.GatheringLocationHeader.OnScreenPosition, false);
      UI_TileBox destinationBox = new UI_TileBox(UIPositionManager.GatheringLocationBox.OnScreenRect, IsSelectedGatherActive() ? GameStatePlayGame.PaperTileBoxSource : ((sectionhighlight == 1) && (!settingEquipslot)) ? GameStatePlayGame.HiLightGreenTileBoxSource : GameStatePlayGame.LightGreenTileBoxSource);
      destinationBox.Draw(game);
      if ((!BaseGame.LastUsedController) && (BaseGame.mouseInput.HasMouseLocationChanged(false)) && (destinationBox.Location.Intersects(BaseGame.mouseInput.MousePosition)) && (!settingEquipslot))
      {
        sectionhighlight = 1;
      }
      UI_Helpers.DrawFixedBoxsizeTextElement(game, GetLocationName(), UIPositionManager.GatheringDestination.OnScreenRect, 3311, TextStyleEnum.SMALL_TEXT_BLACK);
      // Arrows are drawn only with the destination focused, the picker closed, no running gather,
      // and room to move toward that end of allGatherLocations; an undrawn arrow leaves its hover
      // flag false.
      mouseOverNext = false;
      mouseOverPrevious = false;
      if ((sectionhighlight == 1) && (!settingEquipslot) && (!IsSelectedGatherActive()))
      {
        if (activeGatherInfo.GatherLocation < GameStatePlayGame.balance.gatherBalance.allGatherLocations.Count - 1)
        {
          mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, UIPositionManager.Gathering_RightArrow.OnScreenPosition);
        }
        if (activeGatherInfo.GatherLocation > 0)
        {
          mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, UIPositionManager.Gathering_LeftArrow.OnScreenPosition);
        }
      }
      // Five star places, filled up to GetLocationDifficulty().
      for (int i = 0; i < 5; i++)
      {
        if (GetLocationDifficulty() > i)
        {
          game.DrawSprite(StarRatingWindow.GetUnlockedStarSprite(), new Rectangle(UIPositionManager.Gathering_DifficultyRating.OnScreenPosition + new Point(i * 40, 0), StarRatingWindow.GetUnlockedStarSprite().sourceSize * new Point(2)), Color.White);
        }
        else
        {
          game.DrawSprite(StarRatingWindow.GetLockedStarSprite(), new Rectangle(UIPositionManager.Gathering_DifficultyRating.OnScreenPosition + new Point(i * 40, 0), StarRatingWindow.GetLockedStarSprite().sourceSize * new Point(2)), Color.White);
        }
      }
      if (!GameStatePlayGame.saveData.PlayerData.IsGatherActive(GameStatePlayGame.saveData.PlayerData.Partner))
      {
        // Start hint only while no gather is running; its hover counts only with the picker
        // closed.
        mouseOverGatherStart = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Gathering_GatherCI, MappingLookup.GAME_ALT_USE) && !settingEquipslot;
      }
      UI_Helpers.DrawMiniBox(game, "Progress", UIPositionManager.GatheringProgressHeader.OnScreenPosition, false);
      UI_TileBox progressBox = new UI_TileBox(UIPositionManager.GatheringProgressBox.OnScreenRect, IsSelectedGatherActive() ? GameStatePlayGame.PaperTileBoxSource : GameStatePlayGame.YellowTileBoxSource);
      progressBox.Draw(game);
      // Running gather: a stamina bar out of StartStamina plus a footprint animation.
      // footstepcount rises once per draw; each 25-count band places the pair 15 pixels further
      // right (x - 100, - 85, - 70, - 55) with the feet swapped, and the counter returns to 0 at
      // 100, so one cycle lasts 100 draws.
      if (GameStatePlayGame.saveData.PlayerData.IsGatherActive(GameStatePlayGame.saveData.PlayerData.Partner))
      {
        UI_LedgerBase.DrawBar(game, (int)activeGatherInfo.CurrentStamina, (int)activeGatherInfo.StartStamina, 6552, UIPositionManager.GatheringStamina.OnScreenPosition);
        footstepcount++;
        int footStepWidth = 15;
        int footYPos = UIPositionManager.GatheringStamina.OnScreenPosition.Y + 10;
        if (footstepcount < 25)
        {
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 296, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 100, footYPos), 90);
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 297, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 100 + footStepWidth, footYPos + 10), 90);
        }
        else if (footstepcount < 50)
        {
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 297, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 85, footYPos + 10), 90);
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 296, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 85 + footStepWidth, footYPos), 90);
        }
        else if (footstepcount < 75)
        {
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 296, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 70, footYPos), 90);
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 297, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 70 + footStepWidth, footYPos + 10), 90);
        }
        else
        {
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 297, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 55, footYPos + 10), 90);
          UI_Helpers.DrawSpriteRotatedAndGetDrawnSize(game, 296, new Point(UIPositionManager.GatheringStamina.OnScreenPosition.X - 55 + footStepWidth, footYPos), 90);
          if (footstepcount >= 100)
          {
            footstepcount = 0;
          }
        }
      }
      else
      {
        // Before a start only the stamina value is shown, as text.
        game.DrawStyledString(string.Format("Stamina {0}", activeGatherInfo.CurrentStamina), UIPositionManager.GatheringStamina.OnScreenPosition.ToVector2(), TextStyleEnum.SMALL_TEXT);
      }
      game.DrawStyledString(string.Format("Health {0}", activeGatherInfo.CurrentHealth), UIPositionManager.GatheringHealth.OnScreenPosition.ToVector2(), TextStyleEnum.SMALL_TEXT);
      if (IsSelectedGatherActive())
      {
        game.DrawStyledString(string.Format("{0} items gathered", activeGatherInfo.GatheredItems.Count), UIPositionManager.GatheringItems.OnScreenPosition.ToVector2(), TextStyleEnum.SMALL_TEXT);
      }
      // Cleared every frame and set again only by the picker's equip hint, so a stale hover cannot
      // commit an item after the picker closes.
      mouseOverEquipThis = false;
      if (settingEquipslot)
      {
        DrawEquippingSlot(game);
      }
      if (gatherConfirm)
      {
        // The dialog starts at width / 6 - 20 and spans two thirds of the width plus 40, from 50
        // below a third of the height, a quarter of the height tall; at 1920 × 1080 that is x 300,
        // y 410, 1320 × 270.
        Rectangle recttranslucent = new Rectangle(BaseGame.GameWindowWidth / 6 - 20, (BaseGame.GameWindowHeight / 3) + 50, ((BaseGame.GameWindowWidth / 3) * 2) + 40, BaseGame.GameWindowHeight / 4);
        game.DrawColoredRectangle(recttranslucent, Color.Black * 0.8f);
        UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, recttranslucent.Location - new Point(0, 4), recttranslucent.Width);
        UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(recttranslucent.X, recttranslucent.Bottom - 4), recttranslucent.Width);
        game.DrawStyledString("Start gather? (cannot be cancelled once started)", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.PROMPTS_HEADER_TEXT, TextAlignment.H_ALIGN_CENTER, GlobalFonts.HeadingsFont);
        // Yes and No hover flags feed Update; the labels show A and B for a pad and Y and N for a
        // keyboard.
        inYesBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes", new Point(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 3) * 2 - 70));
        inNoBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point((BaseGame.GameWindowWidth / 3) * 2 - 40, (BaseGame.GameWindowHeight / 3) * 2 - 70));
      }
      else if (showingHelpInfo)
      {
        UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup("GatheringHELP", true, ""), UIPositionManager.Ledger_TipRect.OnScreenRect, TextStyleEnum.MEDIUM_LINE_WRAP, GameStatePlayGame.SimpleTileBoxSource);
      }
      if (BaseGame.LastUsedController)
      {
        UI_Helpers.DrawControlIndicatorIsMouseOver(game, "", showingHelpInfo ? "Close" : "Help", new Point(BaseGame.GameWindowWidth - 250, 40));
        // The sprite alternates between two frames depending on whether GameStatePlayGame.Counter
        // is below 50.
        UI_Helpers.DrawSprite(game, GameStatePlayGame.Counter < 50 ? 8049 : 8050, new Point(BaseGame.GameWindowWidth - 253 + 6, 40 + 6));
      }
      else
      {
        // Only mouse users get a hover flag, which Update uses to toggle help.
        mouseOverHelp = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "F1", showingHelpInfo ? "Close" : "Help", new Point(BaseGame.GameWindowWidth - 250, 40));
      }
    }

    /// <summary>
    /// Equipment picker overlay: a category bar (section 0) and a scrolled row of the current
    /// category's items (section 1), arrows for the focused row, and, for a valid highlight, the
    /// item name, its level name when it can gain XP, a warning when another slot already holds the
    /// same UniqueID, and the equip hint. Mouse movement over the bar or an item moves focus and
    /// highlight.
    /// </summary>
    private void DrawEquippingSlot(BaseGame game)
    {
      Rectangle recttranslucent = UIPositionManager.Gathering_EquipSelectBox.OnScreenRect;
      game.DrawColoredRectangle(recttranslucent, Color.Black * 0.9f);
      // top and bottom bordering
      UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, recttranslucent.Location - new Point(0, 4), recttranslucent.Width);
      UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(recttranslucent.X, recttranslucent.Bottom - 4), recttranslucent.Width);
      // The bar's draw call reports hover; focus moves to the category row only once the mouse has
      // moved.
      if ((UI_Helpers.DrawStretchedElement(game, 3311, UIPositionManager.GatheringCategory.OnScreenRect.Location, UIPositionManager.GatheringCategory.OnScreenRect.Width)) && (BaseGame.mouseInput.HasMouseLocationChanged(false)))
      {
        sectionhighlight = 0;
      }
      game.DrawStyledString(GetItemCategory(), UIPositionManager.GatheringCategory.OnScreenRect.Center.ToVector2(), TextStyleEnum.SMALL_TEXT_BLACK, TextAlignment.H_ALIGN_CENTER);
      // Column i shows item i + itemOffset; the loop stops at the first column whose left edge is
      // past the area's right edge, or at the end of the list.
      for (int i = 0; i < currentItemCategory.Count; i++)
      {
        int adjustedi = i + itemOffset;
        if ((gap * i + UIPositionManager.GatheringItemArea.OnScreenRect.Location.X) > UIPositionManager.GatheringItemArea.OnScreenRect.Right)
        {
          break;
        }
        else if (adjustedi >= currentItemCategory.Count)
        {
          break;
        }
        // Hover is tested on a slot frame drawn 16 pixels up and left of the item; moving the
        // mouse onto it highlights that item and focuses the item row.
        if (UI_Helpers.DrawSpriteIsMouseOver(game, 6317, UIPositionManager.GatheringItemArea.OnScreenRect.Location + new Point(gap * i - 16, -16), Color.White))
        {
          mouseOverEquipment = adjustedi;
          if (BaseGame.mouseInput.HasMouseLocationChanged(false))
          {
            highlightedEquipment = adjustedi;
            sectionhighlight = 1;
          }
        }
        currentItemCategory[adjustedi].DrawInventorySprite(game, UIPositionManager.GatheringItemArea.OnScreenRect.Location + new Point(i * gap, 0));
        if (highlightedEquipment == adjustedi)
        {
          UI_Helpers.DrawItemSelectHighlight(game, UIPositionManager.GatheringItemArea.OnScreenRect.Location + new Point(i * gap + 22, 22), new Point(40), true, 3426);
        }
      }
      if (BaseGame.LastUsedController)
      {
        UI_Helpers.DrawMiniBox(game, "LB", UIPositionManager.Planner_GatherLB.OnScreenPosition, false);
        UI_Helpers.DrawMiniBox(game, "RB", UIPositionManager.Planner_GatherRB.OnScreenPosition, false);
      }
      // Category arrows appear only with room to move: next below food, previous above weapons.
      if (sectionhighlight == 0)
      {
        if (itemCategory < 2)
        {
          mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, new Point(UIPositionManager.GatheringCategory.OnScreenRect.Right - 40, UIPositionManager.GatheringCategory.OnScreenRect.Y + 10));
        }
        if (itemCategory > 0)
        {
          mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, new Point(UIPositionManager.GatheringCategory.OnScreenRect.Left + 40, UIPositionManager.GatheringCategory.OnScreenRect.Y + 10));
        }
      }
      else if (sectionhighlight == 1)
      {
        // Item arrows appear only when there is more to scroll toward: next needs both a later
        // item and items beyond the visible window, previous needs the highlight above 0 and a
        // scrolled offset.
        if ((highlightedEquipment < currentItemCategory.Count - 1) && (itemOffset + GetOnscreenItems() < currentItemCategory.Count - 1))
        {
          mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, new Point(UIPositionManager.GatheringItemArea.OnScreenRect.Right, UIPositionManager.GatheringItemArea.OnScreenRect.Y + 10));
        }
        if ((highlightedEquipment > 0) && (itemOffset > 0))
        {
          mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, new Point(UIPositionManager.GatheringItemArea.OnScreenRect.Left - 30, UIPositionManager.GatheringItemArea.OnScreenRect.Y + 10));
        }
      }
      if (HasValidHighlightedEquipment())
      {
        game.DrawStyledString(currentItemCategory[highlightedEquipment].Name, UIPositionManager.GatheringEquipmentName.OnScreenPosition.ToVector2(), TextStyleEnum.MEDIUM_LINE_WRAP);
        if (currentItemCategory[highlightedEquipment].CanGainXP)
        {
          game.DrawStyledString(currentItemCategory[highlightedEquipment].GetNameForItemLevel(), UIPositionManager.GatheringEquipmentNameLevel.OnScreenPosition.ToVector2(), TextStyleEnum.MEDIUM_LINE_WRAP);
        }
        // Compares the highlighted item's UniqueID with the two slots other than highlightedslot;
        // a match only shows a warning and does not stop PressA from assigning the item.
        bool inUse = false;
        switch (highlightedslot)
        {
          case 0:
            if ((activeGatherInfo.Slot2 == currentItemCategory[highlightedEquipment].UniqueID) || (activeGatherInfo.Slot3 == currentItemCategory[highlightedEquipment].UniqueID))
            {
              inUse = true;
            }
            break;
          case 1:
            if ((activeGatherInfo.Slot1 == currentItemCategory[highlightedEquipment].UniqueID) || (activeGatherInfo.Slot3 == currentItemCategory[highlightedEquipment].UniqueID))
            {
              inUse = true;
            }
            break;
          case 2:
            if ((activeGatherInfo.Slot1 == currentItemCategory[highlightedEquipment].UniqueID) || (activeGatherInfo.Slot2 == currentItemCategory[highlightedEquipment].UniqueID))
            {
              inUse = true;
            }
            break;
        }
        if (inUse)
        {
          game.DrawStyledString("Already equipped item like this", UIPositionManager.GatheringEquipmentNameLevel.OnScreenPosition.ToVector2() + new Vector2(200, 0), TextStyleEnum.MediumInvalidWrapping);
        }
        mouseOverEquipThis = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.GatheringEquipThis, MappingLookup.UI_ACCEPT);
      }
    }

    /// <summary>
    /// Counts the picker columns whose left edge (area x + gap * n) lies left of the area's right
    /// edge, minus one. Example: an area from 100 to 500 with gap 78 fits columns at 100, 178, 256,
    /// 334, 412 and 490, so it returns 5.
    /// </summary>
    private int GetOnscreenItems()
    {
      int drawpos = 0;
      while ((gap * drawpos + UIPositionManager.GatheringItemArea.OnScreenRect.Location.X) < UIPositionManager.GatheringItemArea.OnScreenRect.Right)
      {
        drawpos++;
      }
      return drawpos - 1;
    }

    /// <summary>
    /// True when highlightedEquipment indexes currentItemCategory; -1, or a value at or past Count,
    /// fails.
    /// </summary>
    private bool HasValidHighlightedEquipment()
    {
      return (currentItemCategory.Count > highlightedEquipment) && (highlightedEquipment != -1);
    }

    /// <summary>
    /// Category title for the picker bar, in the same 0–2 order as GetItemCategoryFilter.
    /// </summary>
    private string GetItemCategory()
    {
      switch (itemCategory)
      {
        case 0:
          return "Weapons";
        case 1:
          return "Tools";
        case 2:
          return "Food";
        default:
          return "";
      }
    }

    /// <summary>
    /// Stars for the current destination: 1 for location index 3 and 0 for every other index.
    /// </summary>
    private int GetLocationDifficulty()
    {
      int index = activeGatherInfo.GatherLocation;
      if (index > 2)
      {
        if (index == 3) return 1;
      }
      return 0;
    }

    /// <summary>
    /// Name of the selected destination, or "Unknown" when the index is at or past the end of
    /// allGatherLocations.
    /// </summary>
    private string GetLocationName()
    {
      if (activeGatherInfo.GatherLocation < GameStatePlayGame.balance.gatherBalance.allGatherLocations.Count)
      {
        return GameStatePlayGame.balance.gatherBalance.allGatherLocations[activeGatherInfo.GatherLocation].Name;
      }
      return "Unknown";
    }

    /// <summary>
    /// Orders page: seven day boxes, stats, then 24 hour rows in two columns of twelve with the
    /// selected hour's activity on a black band, and, when open, the dropdown overlay. Hover here
    /// sets mouseOverDay, mouseOverHour and mouseOverDropdown for Update, and moving the mouse over
    /// an hour row selects it and switches to hour mode.
    /// </summary>
    private void DrawOrders(BaseGame game)
    {
      int yPos = UIPositionManager.Planner_DayText.OnScreenPosition.Y;
      game.DrawStyledString("Day", UIPositionManager.Planner_DayText.OnScreenPosition.ToVector2(), TextStyleEnum.MEDIUM_LINE_WRAP);
      yPos += 40;
      mouseOverDay = -1;
      for (int i = 0; i < 7; i++)
      {
        // Boxes are labelled 1–7 for weekdays 0–6, 70 pixels apart from x 60; the selected one is
        // drawn highlighted.
        Rectangle clickableRect = UI_Helpers.DrawMiniBox(game, (i + 1).ToString(), new Point(60 + i * 70, yPos), selectedWeekday == i);
        if (clickableRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
        {
          mouseOverDay = i;
        }
      }
      yPos = 410;
      yPos = DrawStats(game, yPos);

      int xpos = UIPositionManager.Planner_RightContent.OnScreenPosition.X;
      yPos = UIPositionManager.Planner_RightContent.OnScreenPosition.Y;
      mouseOverHour = false;
      for (int i = 0; i < 24; i++)
      {
        // Each row's hit box is 240 × 30 starting 5 pixels above the text, matching the 30-pixel
        // row step; it is ignored while the dropdown is open.
        Rectangle clickableRect = new Rectangle(xpos, yPos - 5, 240, 30);
        if (clickableRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController && !usingDropdown)
        {
          mouseOverHour = true;
          if(BaseGame.mouseInput.HasMouseLocationChanged(false))
          {
            selectedHour = i;
            SetSelectingDay(false);
          }
        }
        if ((selectedHour == i) && (!selectingDay))
        {
          game.DrawColoredRectangle(new Rectangle(xpos + 90, yPos - 5, 140, 30), Color.Black);
        }
        game.DrawStyledString("Hour " + i, new Vector2(xpos, yPos), TextStyleEnum.MEDIUM_LINE_WRAP);
        game.DrawStyledString(routineToEdit.RoutineForHour[i].ToString(), new Vector2(xpos + 100, yPos), TextStyleEnum.MEDIUM_LINE_WRAP);
        GameStatePlayGame.saveData.ShouldBeWorkingInShop(GameStatePlayGame.saveData.PlayerData.Partner, i);
        yPos += 30;
        // After hour 11 the second column starts again at the top, so hours 12–23 sit beside hours
        // 0–11.
        if (i == 11)
        {
          xpos = UIPositionManager.Planner_RightContentSecondColumn.OnScreenPosition.X;
          yPos = UIPositionManager.Planner_RightContent.OnScreenPosition.Y;
        }
      }
      #region Draw control indicators

      if ((BaseGame.LastUsedController) && (!usingDropdown))
      {
        UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Planner_ToggleDaySelectCI, MappingLookup.GAME_DISCARD_NOT_USED);
        UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Planner_SetCI, MappingLookup.UI_ACCEPT);
      }
      #endregion Draw control indicators

      // Dropdown entries are 200 × 40 with a 50-pixel step from (100, 100); when the next y passes
      // window height - 40 a new column starts 240 pixels right. With a 720-pixel window the first
      // column holds 12 entries (y 100 to 650) and MILKCOW moves to x 340.
      if (usingDropdown)
      {
        game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.5f);
        Rectangle itemRect = new Rectangle(100, 100, 200, 40);
        for (int i = 0; i < dropdownList.Count; i++)
        {
          game.DrawColoredRectangle(itemRect, selectedDropdown == i ? Color.Gold : Color.Beige);
          game.DrawStyledString(dropdownList[i], new Vector2(itemRect.X + 15, itemRect.Y + 10), TextStyleEnum.SMALL_TEXT);
          if (itemRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
          {
            mouseOverDropdown = true;
            if(BaseGame.mouseInput.HasMouseLocationChanged(false))
            {
              selectedDropdown = i;
            }
          }
          itemRect.Y += 50;
          if (itemRect.Y > BaseGame.GameWindowHeight - 40)
          {
            itemRect.Y = 100;
            itemRect.X += 240;
          }
        }
        #region Draw control indicators

        if (BaseGame.LastUsedController)
        {
          UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Planner_AcceptCI, MappingLookup.UI_ACCEPT);
          UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Planner_CancelCI, MappingLookup.UI_CANCEL);
        }
        #endregion Draw control indicators
      }
    }

    /// <summary>
    /// Mode setter that also relabels the toggle hint with the mode the toggle would switch to.
    /// </summary>
    private void SetSelectingDay(bool selectingDayNewValue)
    {
      selectingDay = selectingDayNewValue;
      UIPositionManager.Planner_ToggleDaySelectCI.Text = selectingDay ? "Select Hour" : "Select Day";
    }

    /// <summary>
    /// No layout is cached in this class; each draw reads positions from UIPositionManager and the
    /// window size.
    /// </summary>
    internal override void ResolutionChange()
    {
    }
  }
}
