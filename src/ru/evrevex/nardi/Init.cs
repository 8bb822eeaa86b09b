/*
 * Entry logic for the main menu. On entering it marks the app as not in a game, disconnects and
 * closes the connection if still connected, then asks for the menu. When the menu reports it is
 * ready, it logs the screen, sends the stored statistics and activates "mainmenu".
 */
using ru.evrevex.logic;
using UnityEngine;

namespace ru.evrevex.nardi
{
  public class Init : NardiUnityLogicAdvanced  
  {
    public Init()
    {
    }

    public override void OnEnter(params object[] args)
    {
      MainSettings.InGame = false;
      if (StaticHelpers.NetworkIsConnected)
      {
        // The disconnect event, carrying "3", is raised before the close event.
        ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
        ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
      }
      ParentAdvanced.DoGlobalEvent(this, "on_create_main_menu");
    }

    public override void End(params object[] args)
    {
      Debug.Log("-------======= " + (string)args[0] + "=======--------");
      switch ((string)args[0])
      {
        case "end_menu_created":
          MainSettings.GA.LogScreen("mainmenu");
          ParentAdvanced.DoGlobalEvent(this, "on_set_stat", Controller.Games, Controller.Wins, Controller.Lose, Controller.Mars, Controller.AIScore);
          ParentAdvanced.SetActiveLogic("mainmenu");
          break;
      }
    }
  }
}
