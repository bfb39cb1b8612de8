/*
 * Schedules and cancels local notifications through NotificationManager. ScheduleNotification
 * derives an id from the notification type and an optional multiplier, sets a delay in seconds,
 * and sets fixed sound, light and icon settings. It then looks up a localized title and message by
 * text id for the type and sends the notification. CancelNotification repeats the same id formula,
 * so it must be given the same type and multiplier that were used to schedule.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class LocalNotification{

    /// <summary>
    /// delayTimeSpan is read as seconds, so 3600 fires about an hour after scheduling. Distinct
    /// multipliers give distinct ids for one type, so several notifications of that type can be
    /// pending at once.
    /// </summary>
    public static void ScheduleNotification(eLocalNotifcationType notificationType, long delayTimeSpan, string param = "", int idMultipler = 0)
    {
        // The enum's numeric value is the base of the id.
        int idIndex = (int)notificationType;

        // The id is the type index times (multiplier + 1). Example: index 3 gives 3 with
        // multiplier 0 and 9 with multiplier 2. Index 2 with multiplier 2 and index 3 with
        // multiplier 1 both give 6. The types start at 1, so no id is 0.
        var notificationParams = new NotificationParams
        {
            Id = (idIndex * idMultipler) + idIndex,
            Delay = System.TimeSpan.FromSeconds(delayTimeSpan),
            Ticker = "Ticker",
            Sound = true,
            Vibrate = false,
            Light = true,
            SmallIcon = NotificationIcon.WZ,
            LargeIcon = "app_icon"
        };

        // A type without a case here is sent with no title or message set by this method.
        switch (notificationType)
        {
            case eLocalNotifcationType.SupplyFull:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("supplies_full_noti_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("supplies_full_noti_txt");
                break;
            case eLocalNotifcationType.AmmoFull:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("ammo_full_noti_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("ammo_full_noti_txt");
                break;
            case eLocalNotifcationType.UnitsHealed:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("units_healed_noti_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("units_healed_noti_txt");
                break;
            // This case and the construct, facility upgrade, both merc and unit upgrade cases pass
            // param to string.Format, with a custom_ text as the pattern. The remaining cases
            // ignore param.
            case eLocalNotifcationType.AssignmentFailed:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("assigngment_failed_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_assigngment_failed_noti_txt"), param);
                break;
            case eLocalNotifcationType.FacilityConstructCompleted:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("facility_construct_completed_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_facility_construct_completed_noti_txt"), param);
                break;
            case eLocalNotifcationType.FacilityUpgradeCompleted:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("facility_upgrade_completed_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_facility_upgrade_completed_noti_txt"), param);
                break;
            case eLocalNotifcationType.MercAboutToExpire:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("merc_about_to_expire_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_merc_about_to_expire_noti_txt"), param);
                break;
            case eLocalNotifcationType.MercExpired:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("merc_expired_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_merc_expired_noti_txt"), param);
                break;
            // Like the supply, ammo, healing, inactive-player and assignment-about-to-expire
            // cases, this case uses fixed texts, so param has no effect here.
            case eLocalNotifcationType.ShieldExpired:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("shield_expired_noti_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("shield_expired_noti_txt");
                break;
            case eLocalNotifcationType.UnitUpgradeCompleted:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("unit_upgrade_completed_noti_title");
                notificationParams.Message = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_upgrade_completed_noti_txt"), param);
                break;
            case eLocalNotifcationType.InactiveWithoutFTUECompleted:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("inactive_player_without_ftue_complete_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("inactive_player_without_ftue_complete_txt");
                break;
            case eLocalNotifcationType.InacticeAfterFTUE:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("inactive_player_after_ftue_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("inactive_player_after_ftue_txt");
                break;
            case eLocalNotifcationType.AssignmentAboutToExpire:
                notificationParams.Title = LangaugesTextManager.Instance.GetTextById("assigngment_about_to_expire_noti_title");
                notificationParams.Message = LangaugesTextManager.Instance.GetTextById("assigngment_about_to_expire_noti_txt");
                break;
        }

        // The notification is sent whether or not a case above matched.
        NotificationManager.SendCustom(notificationParams);
    }

    /// <summary>
    /// Example: a notification scheduled with type index 3 and multiplier 2 has id 9. Cancelling
    /// with multiplier 0 would target id 3 instead and leave that notification scheduled.
    /// </summary>
    public static void CancelNotification(eLocalNotifcationType notificationType, int idMultipler = 0)
    {
        int idIndex = (int)notificationType;
        idIndex = (idIndex * idMultipler) + idIndex;
        NotificationManager.Cancel(idIndex);
    }
}
