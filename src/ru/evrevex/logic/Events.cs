/*
 * Gives global event names as constants: DoGlobalEvent turns a member into its event string with
 * ToString, so each member's spelling is the exact name that listeners compare against.
 */
namespace ru.evrevex.logic
{
    /// <summary>
    /// Global event names raised as constants; each stands for the event of the same name.
    /// </summary>
    public enum Events
    {
        /// <summary>
        /// Renaming a member changes the name that is sent, and a listener still checking the old
        /// string stops matching it.
        /// </summary>
        on_afapi_request, on_btn_disable, on_btn_disable_only, on_btn_enable_only, on_btn_sound,
        on_dice_rolled, on_double_message_hide, on_double_message_show, on_double_set_multi,
        on_hide_leaderboard, on_hide_roll_btn, on_mainmenu_show, on_message_hide, on_message_menu_hide,
        on_message_show, on_offer_double, on_records_hide, on_records_hide_scroll, on_records_init,
        on_records_show, on_request_double_message_hide, on_request_double_message_show,
        on_response_double, on_roll_statistic_hide, on_roll_statistic_show, on_send_cmd, on_set_bank,
        on_set_mebalance, on_set_oppbalance, on_show_leaderboard, on_show_roll_btn, on_statistics_hide,
        on_statistics_show, on_winners_hide, on_winners_init, on_winners_show
    }
}
