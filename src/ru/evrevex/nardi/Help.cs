/*
 * Runs the help screen. OnEnter creates it, sets the page count from the system language and
 * starts at page one. Back and Fwd move currentPage between 1 and pages and turn the forward
 * button on or off. Back on the first page, Close and Escape return to the "init" logic, and an
 * "end_pages" reply can replace the page count.
 */
using ru.evrevex.logic;
using UnityEngine;

namespace ru.evrevex.nardi
{
	public class Help : NardiUnityLogicAdvanced
	{
	  int pages = 4;  int currentPage = 1;
    public Help(){}
		public override void OnEnter (params object[] args)
		{
      
		  ParentAdvanced.DoGlobalEvent(this, "on_create_help");
      // Russian gets 1 page, German, Spanish and French get 4, and any other language gets 5.
      if (Application.systemLanguage == SystemLanguage.Russian)
	        pages = 1;
      else
        if (Application.systemLanguage == SystemLanguage.German
          || Application.systemLanguage == SystemLanguage.Spanish
          || Application.systemLanguage == SystemLanguage.French) pages = 4;
        else pages = 5;
		  currentPage = 1;
		}

		public override void Btn (params object[] args)
		{
		  ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
              switch ((string)args[0])
              {
                case "btn_BackBtn":
                  // Back from page 1 leaves help; from any later page the forward button is
                  // enabled again because a next page exists once more.
                  if (currentPage == 1)
                    ParentAdvanced.SetActiveLogic("init");
                  else
                  {
                    currentPage--;
                    ParentAdvanced.DoGlobalEvent(this, "on_page_back", currentPage);
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"FwdBtn"});
                  }
                  break;
                case "btn_FwdBtn":
                  // On the last page Fwd only disables itself without changing the page.
                  if (currentPage == pages)
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"FwdBtn"});
                  else
                  {
                    currentPage++;
                    ParentAdvanced.DoGlobalEvent(this, "on_page_forwrd", currentPage);
                    // Reaching the last page disables the button right away.
                    if (currentPage == pages)
                      ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"FwdBtn"});
                  }
              	break;
                case "btn_CloseBtn": 
                  ParentAdvanced.SetActiveLogic("init");
              	break;
              }
		}

		public override void End (params object[] args)
		{
		  object[] prms = args[1] as object[];
              switch ((string)args[0])
              {
                case "end_pages":
                  // Replaces the language-based count and goes back to the first page.
                  pages = (int)prms[0];
                	currentPage = 1;
              	break;
              }
		}

		public override void OnUpdate (params object[] args)
		{
		  if (Input.GetKeyDown(KeyCode.Escape))
            ParentAdvanced.SetActiveLogic("init");	
		}
	}
}
