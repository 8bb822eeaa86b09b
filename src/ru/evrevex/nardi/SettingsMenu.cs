namespace ru.evrevex.nardi
{
    public class SettingsMenu : NardiUnityLogicAdvanced
    {
        public SettingsMenu()
        {
        }
    }
}
