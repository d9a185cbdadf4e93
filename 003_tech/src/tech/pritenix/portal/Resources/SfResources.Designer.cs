namespace tech.pritenix.portal.Resources {
    public partial class SfResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("tech.pritenix.portal.Resources.SfResources", typeof(SfResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        public static string RichTextEditor_TableVerticalAlignDropDownMiddle {
            get {
                return ResourceManager.GetString("RichTextEditor_TableVerticalAlignDropDownMiddle", resourceCulture);
            }
        }
        
        public static string RichTextEditor_TableVerticalAlignDropDownTop {
            get {
                return ResourceManager.GetString("RichTextEditor_TableVerticalAlignDropDownTop", resourceCulture);
            }
        }
        
        public static string RichTextEditor_TableWidth {
            get {
                return ResourceManager.GetString("RichTextEditor_TableWidth", resourceCulture);
            }
        }
        
        public static string RichTextEditor_TextPlaceholder {
            get {
                return ResourceManager.GetString("RichTextEditor_TextPlaceholder", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Underline {
            get {
                return ResourceManager.GetString("RichTextEditor_Underline", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Undo {
            get {
                return ResourceManager.GetString("RichTextEditor_Undo", resourceCulture);
            }
        }
        
        public static string RichTextEditor_UnorderedList {
            get {
                return ResourceManager.GetString("RichTextEditor_UnorderedList", resourceCulture);
            }
        }
        
        public static string RichTextEditor_UpperCase {
            get {
                return ResourceManager.GetString("RichTextEditor_UpperCase", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Video_Align {
            get {
                return ResourceManager.GetString("RichTextEditor_Video_Align", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Video_Dimension {
            get {
                return ResourceManager.GetString("RichTextEditor_Video_Dimension", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Video_Display {
            get {
                return ResourceManager.GetString("RichTextEditor_Video_Display", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Video_Remove {
            get {
                return ResourceManager.GetString("RichTextEditor_Video_Remove", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Video_Replace {
            get {
                return ResourceManager.GetString("RichTextEditor_Video_Replace", resourceCulture);
            }
        }
        
        public static string RichTextEditor_VideoDeviceUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_VideoDeviceUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_VideoHeight {
            get {
                return ResourceManager.GetString("RichTextEditor_VideoHeight", resourceCulture);
            }
        }
        
        public static string RichTextEditor_VideoUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_VideoUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_VideoWidth {
            get {
                return ResourceManager.GetString("RichTextEditor_VideoWidth", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Viewside {
            get {
                return ResourceManager.GetString("RichTextEditor_Viewside", resourceCulture);
            }
        }
        
        public static string RichTextEditor_WebUrl {
            get {
                return ResourceManager.GetString("RichTextEditor_WebUrl", resourceCulture);
            }
        }
        
        public static string Schedule_AddTitle {
            get {
                return ResourceManager.GetString("Schedule_AddTitle", resourceCulture);
            }
        }
        
        public static string Schedule_Agenda {
            get {
                return ResourceManager.GetString("Schedule_Agenda", resourceCulture);
            }
        }
        
        public static string Schedule_Alert {
            get {
                return ResourceManager.GetString("Schedule_Alert", resourceCulture);
            }
        }
        
        public static string Schedule_AllDay {
            get {
                return ResourceManager.GetString("Schedule_AllDay", resourceCulture);
            }
        }
        
        public static string Schedule_BeginFrom {
            get {
                return ResourceManager.GetString("Schedule_BeginFrom", resourceCulture);
            }
        }
        
        public static string Schedule_BlockAlert {
            get {
                return ResourceManager.GetString("Schedule_BlockAlert", resourceCulture);
            }
        }
        
        public static string Schedule_Cancel {
            get {
                return ResourceManager.GetString("Schedule_Cancel", resourceCulture);
            }
        }
        
        public static string Schedule_CancelButton {
            get {
                return ResourceManager.GetString("Schedule_CancelButton", resourceCulture);
            }
        }
        
        public static string Schedule_Close {
            get {
                return ResourceManager.GetString("Schedule_Close", resourceCulture);
            }
        }
        
        public static string Schedule_CreateError {
            get {
                return ResourceManager.GetString("Schedule_CreateError", resourceCulture);
            }
        }
        
        public static string Schedule_CreateEvent {
            get {
                return ResourceManager.GetString("Schedule_CreateEvent", resourceCulture);
            }
        }
        
        public static string Schedule_Day {
            get {
                return ResourceManager.GetString("Schedule_Day", resourceCulture);
            }
        }
        
        public static string Schedule_Delete {
            get {
                return ResourceManager.GetString("Schedule_Delete", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteButton {
            get {
                return ResourceManager.GetString("Schedule_DeleteButton", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteContent {
            get {
                return ResourceManager.GetString("Schedule_DeleteContent", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteEvent {
            get {
                return ResourceManager.GetString("Schedule_DeleteEvent", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteMultipleContent {
            get {
                return ResourceManager.GetString("Schedule_DeleteMultipleContent", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteMultipleEvent {
            get {
                return ResourceManager.GetString("Schedule_DeleteMultipleEvent", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteSeries {
            get {
                return ResourceManager.GetString("Schedule_DeleteSeries", resourceCulture);
            }
        }
        
        public static string Schedule_DeleteTitle {
            get {
                return ResourceManager.GetString("Schedule_DeleteTitle", resourceCulture);
            }
        }
        
        public static string Schedule_Description {
            get {
                return ResourceManager.GetString("Schedule_Description", resourceCulture);
            }
        }
        
        public static string Schedule_Edit {
            get {
                return ResourceManager.GetString("Schedule_Edit", resourceCulture);
            }
        }
        
        public static string Schedule_EditContent {
            get {
                return ResourceManager.GetString("Schedule_EditContent", resourceCulture);
            }
        }
        
        public static string Schedule_EditEvent {
            get {
                return ResourceManager.GetString("Schedule_EditEvent", resourceCulture);
            }
        }
        
        public static string Schedule_EditFollowingEvent {
            get {
                return ResourceManager.GetString("Schedule_EditFollowingEvent", resourceCulture);
            }
        }
        
        public static string Schedule_EditRecurrence {
            get {
                return ResourceManager.GetString("Schedule_EditRecurrence", resourceCulture);
            }
        }
        
        public static string Schedule_EditSeries {
            get {
                return ResourceManager.GetString("Schedule_EditSeries", resourceCulture);
            }
        }
        
        public static string Schedule_EditTitle {
            get {
                return ResourceManager.GetString("Schedule_EditTitle", resourceCulture);
            }
        }
        
        public static string Schedule_EmptyContainer {
            get {
                return ResourceManager.GetString("Schedule_EmptyContainer", resourceCulture);
            }
        }
        
        public static string Schedule_End {
            get {
                return ResourceManager.GetString("Schedule_End", resourceCulture);
            }
        }
        
        public static string Schedule_EndAt {
            get {
                return ResourceManager.GetString("Schedule_EndAt", resourceCulture);
            }
        }
        
        public static string Schedule_EndTime {
            get {
                return ResourceManager.GetString("Schedule_EndTime", resourceCulture);
            }
        }
        
        public static string Schedule_EndTimezone {
            get {
                return ResourceManager.GetString("Schedule_EndTimezone", resourceCulture);
            }
        }
        
        public static string Schedule_InvalidDateError {
            get {
                return ResourceManager.GetString("Schedule_InvalidDateError", resourceCulture);
            }
        }
        
        public static string Schedule_Location {
            get {
                return ResourceManager.GetString("Schedule_Location", resourceCulture);
            }
        }
        
        public static string Schedule_LookForMore {
            get {
                return ResourceManager.GetString("Schedule_LookForMore", resourceCulture);
            }
        }
        
        public static string Schedule_Month {
            get {
                return ResourceManager.GetString("Schedule_Month", resourceCulture);
            }
        }
        
        public static string Schedule_MonthAgenda {
            get {
                return ResourceManager.GetString("Schedule_MonthAgenda", resourceCulture);
            }
        }
        
        public static string Schedule_More {
            get {
                return ResourceManager.GetString("Schedule_More", resourceCulture);
            }
        }
        
        public static string Schedule_MoreDetails {
            get {
                return ResourceManager.GetString("Schedule_MoreDetails", resourceCulture);
            }
        }
        
        public static string Schedule_MoreEvents {
            get {
                return ResourceManager.GetString("Schedule_MoreEvents", resourceCulture);
            }
        }
        
        public static string Schedule_NewEvent {
            get {
                return ResourceManager.GetString("Schedule_NewEvent", resourceCulture);
            }
        }
        
        public static string Schedule_next {
            get {
                return ResourceManager.GetString("Schedule_next", resourceCulture);
            }
        }
        
        public static string Schedule_No {
            get {
                return ResourceManager.GetString("Schedule_No", resourceCulture);
            }
        }
        
        public static string Schedule_NoEvents {
            get {
                return ResourceManager.GetString("Schedule_NoEvents", resourceCulture);
            }
        }
        
        public static string Schedule_NoRecords {
            get {
                return ResourceManager.GetString("Schedule_NoRecords", resourceCulture);
            }
        }
        
        public static string Schedule_NoTitle {
            get {
                return ResourceManager.GetString("Schedule_NoTitle", resourceCulture);
            }
        }
        
        public static string Schedule_Occurrence {
            get {
                return ResourceManager.GetString("Schedule_Occurrence", resourceCulture);
            }
        }
        
        public static string Schedule_Ok {
            get {
                return ResourceManager.GetString("Schedule_Ok", resourceCulture);
            }
        }
        
        public static string Schedule_Previous {
            get {
                return ResourceManager.GetString("Schedule_Previous", resourceCulture);
            }
        }
        
        public static string Schedule_Recurrence {
            get {
                return ResourceManager.GetString("Schedule_Recurrence", resourceCulture);
            }
        }
        
        public static string Schedule_RecurringEvent {
            get {
                return ResourceManager.GetString("Schedule_RecurringEvent", resourceCulture);
            }
        }
        
        public static string Schedule_Repeat {
            get {
                return ResourceManager.GetString("Schedule_Repeat", resourceCulture);
            }
        }
        
        public static string Schedule_Repeats {
            get {
                return ResourceManager.GetString("Schedule_Repeats", resourceCulture);
            }
        }
        
        public static string Schedule_SameDayAlert {
            get {
                return ResourceManager.GetString("Schedule_SameDayAlert", resourceCulture);
            }
        }
        
        public static string Schedule_Save {
            get {
                return ResourceManager.GetString("Schedule_Save", resourceCulture);
            }
        }
        
        public static string Schedule_SaveButton {
            get {
                return ResourceManager.GetString("Schedule_SaveButton", resourceCulture);
            }
        }
        
        public static string Schedule_SearchTimezone {
            get {
                return ResourceManager.GetString("Schedule_SearchTimezone", resourceCulture);
            }
        }
        
        public static string Schedule_SelectedItems {
            get {
                return ResourceManager.GetString("Schedule_SelectedItems", resourceCulture);
            }
        }
        
        public static string Schedule_Series {
            get {
                return ResourceManager.GetString("Schedule_Series", resourceCulture);
            }
        }
        
        public static string Schedule_SeriesChangeAlert {
            get {
                return ResourceManager.GetString("Schedule_SeriesChangeAlert", resourceCulture);
            }
        }
        
        public static string Schedule_ShowingEventsUntil {
            get {
                return ResourceManager.GetString("Schedule_ShowingEventsUntil", resourceCulture);
            }
        }
        
        public static string Schedule_Start {
            get {
                return ResourceManager.GetString("Schedule_Start", resourceCulture);
            }
        }
        
        public static string Schedule_StartEndError {
            get {
                return ResourceManager.GetString("Schedule_StartEndError", resourceCulture);
            }
        }
        
        public static string Schedule_StartTime {
            get {
                return ResourceManager.GetString("Schedule_StartTime", resourceCulture);
            }
        }
        
        public static string Schedule_StartTimezone {
            get {
                return ResourceManager.GetString("Schedule_StartTimezone", resourceCulture);
            }
        }
        
        public static string Schedule_Subject {
            get {
                return ResourceManager.GetString("Schedule_Subject", resourceCulture);
            }
        }
        
        public static string Schedule_TimelineDay {
            get {
                return ResourceManager.GetString("Schedule_TimelineDay", resourceCulture);
            }
        }
        
        public static string Schedule_TimelineMonth {
            get {
                return ResourceManager.GetString("Schedule_TimelineMonth", resourceCulture);
            }
        }
        
        public static string Schedule_TimelineWeek {
            get {
                return ResourceManager.GetString("Schedule_TimelineWeek", resourceCulture);
            }
        }
        
        public static string Schedule_TimelineWorkWeek {
            get {
                return ResourceManager.GetString("Schedule_TimelineWorkWeek", resourceCulture);
            }
        }
        
        public static string Schedule_TimelineYear {
            get {
                return ResourceManager.GetString("Schedule_TimelineYear", resourceCulture);
            }
        }
        
        public static string Schedule_Timezone {
            get {
                return ResourceManager.GetString("Schedule_Timezone", resourceCulture);
            }
        }
        
        public static string Schedule_Title {
            get {
                return ResourceManager.GetString("Schedule_Title", resourceCulture);
            }
        }
        
        public static string Schedule_Today {
            get {
                return ResourceManager.GetString("Schedule_Today", resourceCulture);
            }
        }
        
        public static string Schedule_Week {
            get {
                return ResourceManager.GetString("Schedule_Week", resourceCulture);
            }
        }
        
        public static string Schedule_WeekAgenda {
            get {
                return ResourceManager.GetString("Schedule_WeekAgenda", resourceCulture);
            }
        }
        
        public static string Schedule_WorkWeek {
            get {
                return ResourceManager.GetString("Schedule_WorkWeek", resourceCulture);
            }
        }
        
        public static string Schedule_WorkWeekAgenda {
            get {
                return ResourceManager.GetString("Schedule_WorkWeekAgenda", resourceCulture);
            }
        }
        
        public static string Schedule_WrongPattern {
            get {
                return ResourceManager.GetString("Schedule_WrongPattern", resourceCulture);
            }
        }
        
        public static string Schedule_Year {
            get {
                return ResourceManager.GetString("Schedule_Year", resourceCulture);
            }
        }
        
        public static string Schedule_Yes {
            get {
                return ResourceManager.GetString("Schedule_Yes", resourceCulture);
            }
        }
        
        public static string Skeleton_Label {
            get {
                return ResourceManager.GetString("Skeleton_Label", resourceCulture);
            }
        }
        
        public static string Slider_DecrementTitle {
            get {
                return ResourceManager.GetString("Slider_DecrementTitle", resourceCulture);
            }
        }
        
        public static string Slider_IncrementTitle {
            get {
                return ResourceManager.GetString("Slider_IncrementTitle", resourceCulture);
            }
        }
        
        public static string SplitButton {
            get {
                return ResourceManager.GetString("SplitButton", resourceCulture);
            }
        }
        
        public static string Stepper_Optional {
            get {
                return ResourceManager.GetString("Stepper_Optional", resourceCulture);
            }
        }
        
        public static string Tab_CloseButtonTitle {
            get {
                return ResourceManager.GetString("Tab_CloseButtonTitle", resourceCulture);
            }
        }
        
        public static string Time_Hour {
            get {
                return ResourceManager.GetString("Time_Hour", resourceCulture);
            }
        }
        
        public static string Time_Minute {
            get {
                return ResourceManager.GetString("Time_Minute", resourceCulture);
            }
        }
        
        public static string Time_Second {
            get {
                return ResourceManager.GetString("Time_Second", resourceCulture);
            }
        }
        
        public static string TimePicker_Placeholder {
            get {
                return ResourceManager.GetString("TimePicker_Placeholder", resourceCulture);
            }
        }
        
        public static string Toast_Close {
            get {
                return ResourceManager.GetString("Toast_Close", resourceCulture);
            }
        }
        
        public static string Uploader_Abort {
            get {
                return ResourceManager.GetString("Uploader_Abort", resourceCulture);
            }
        }
        
        public static string Uploader_Browse {
            get {
                return ResourceManager.GetString("Uploader_Browse", resourceCulture);
            }
        }
        
        public static string Uploader_Cancel {
            get {
                return ResourceManager.GetString("Uploader_Cancel", resourceCulture);
            }
        }
        
        public static string Uploader_Clear {
            get {
                return ResourceManager.GetString("Uploader_Clear", resourceCulture);
            }
        }
        
        public static string Uploader_Delete {
            get {
                return ResourceManager.GetString("Uploader_Delete", resourceCulture);
            }
        }
        
        public static string Uploader_DropFilesHint {
            get {
                return ResourceManager.GetString("Uploader_DropFilesHint", resourceCulture);
            }
        }
        
        public static string Uploader_FileUploadCancel {
            get {
                return ResourceManager.GetString("Uploader_FileUploadCancel", resourceCulture);
            }
        }
        
        public static string Uploader_InProgress {
            get {
                return ResourceManager.GetString("Uploader_InProgress", resourceCulture);
            }
        }
        
        public static string Uploader_InvalidFileName {
            get {
                return ResourceManager.GetString("Uploader_InvalidFileName", resourceCulture);
            }
        }
        
        public static string Uploader_InvalidFileType {
            get {
                return ResourceManager.GetString("Uploader_InvalidFileType", resourceCulture);
            }
        }
        
        public static string Uploader_InvalidMaxFileSize {
            get {
                return ResourceManager.GetString("Uploader_InvalidMaxFileSize", resourceCulture);
            }
        }
        
        public static string Uploader_InvalidMinFileSize {
            get {
                return ResourceManager.GetString("Uploader_InvalidMinFileSize", resourceCulture);
            }
        }
        
        public static string Uploader_Pause {
            get {
                return ResourceManager.GetString("Uploader_Pause", resourceCulture);
            }
        }
        
        public static string Uploader_PauseUpload {
            get {
                return ResourceManager.GetString("Uploader_PauseUpload", resourceCulture);
            }
        }
        
        public static string Uploader_ReadyToUploadMessage {
            get {
                return ResourceManager.GetString("Uploader_ReadyToUploadMessage", resourceCulture);
            }
        }
        
        public static string Uploader_Remove {
            get {
                return ResourceManager.GetString("Uploader_Remove", resourceCulture);
            }
        }
        
        public static string Uploader_RemovedFailedMessage {
            get {
                return ResourceManager.GetString("Uploader_RemovedFailedMessage", resourceCulture);
            }
        }
        
        public static string Uploader_RemovedSuccessMessage {
            get {
                return ResourceManager.GetString("Uploader_RemovedSuccessMessage", resourceCulture);
            }
        }
        
        public static string Uploader_Resume {
            get {
                return ResourceManager.GetString("Uploader_Resume", resourceCulture);
            }
        }
        
        public static string Uploader_Retry {
            get {
                return ResourceManager.GetString("Uploader_Retry", resourceCulture);
            }
        }
        
        public static string Uploader_Upload {
            get {
                return ResourceManager.GetString("Uploader_Upload", resourceCulture);
            }
        }
        
        public static string Uploader_UploadFailedMessage {
            get {
                return ResourceManager.GetString("Uploader_UploadFailedMessage", resourceCulture);
            }
        }
        
        public static string Uploader_UploadSuccessMessage {
            get {
                return ResourceManager.GetString("Uploader_UploadSuccessMessage", resourceCulture);
            }
        }
    }
}
