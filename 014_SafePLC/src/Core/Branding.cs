/*
 * Resolves folder paths for branded resources and loads every icon, image and cursor the UI uses,
 * each with a fallback to the default branding. Two cached path fields, one for the current
 * branding and one for the default, are computed once when the class is initialized. Every loader
 * reads those two fields, so the icon, image and cursor fields can only be filled after the path
 * fields are set. Each asset is first looked up under the current branding folder and then under
 * the default one. If both fail, the field holds null. A missing image also shows an error dialog,
 * except in design mode.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core
{
    /// <summary> Class provide access to images used in application like icons, etc. </summary>
    public static class Branding
    {
        /// <summary>
        /// Folder name under Resources\Branding that holds the fallback asset set. Every lookup
        /// that misses in the current branding retries inside this folder, and it is also used when
        /// no branding name is configured at all.
        /// </summary>
        public const string DefaultBrandingName = "Default";

        /// <summary> Cache for the design mode check </summary>
        private static bool? _isInDesignMode;

        /// <summary>
        /// Computes the path on every call, so it reflects the branding name at call time. The
        /// cached CurrentBrandingPath field keeps the value from class initialization instead.
        /// </summary>
        public static string CurrentBrandingPathAbsolute()
        {
            // A null or empty branding name means no special branding, so the default folder is
            // returned rather than a path ending in an empty segment.
            if (string.IsNullOrEmpty(AppInfo.BrandingNameOrDefault))
            {
                return DefaultBrandingPathAbsolute();
            }
            // Example: with ExecutingDir "C:\App" and branding name "Blue", the result is
            // "C:\App\Resources\Branding\Blue". The relative part uses a backslash, so the result
            // is built as a Windows path.
            return Path.Combine(AppInfo.Paths.ExecutingDir, "Resources\\Branding", AppInfo.BrandingNameOrDefault);
        }

        /// <summary>
        /// Builds the absolute path of a resource folder. A device-group subfolder is appended only
        /// when the current branding is requested and a branding name is set. The device group
        /// comes from newDeviceGroupId if it is given. Otherwise it comes from the open document of
        /// the main view model, and failing that from the stored device-group setting.
        /// </summary>
        public static string GetAbsPathForResourceFolderByBrandingAndDeviceGroup(bool currentBranding, string resourceFolderName, string newDeviceGroupId = null)
        {
            // Branded default path
            string brandingDefaultPathAbsolute = currentBranding ? CurrentBrandingPathAbsolute() : DefaultBrandingPathAbsolute();

            // If no special branding is selected, we look in the default directory.
            if (string.IsNullOrEmpty(AppInfo.BrandingNameOrDefault) || !currentBranding)
            {
                // Example: currentBranding false and resourceFolderName "Templates" gives
                // "C:\App\Resources\Branding\Default\Templates", with no device-group segment. The
                // same shape, based on the default folder, results when no branding name is set,
                // because CurrentBrandingPathAbsolute then also returns the default path.
                return Path.Combine(brandingDefaultPathAbsolute, resourceFolderName);
            }

            // Lowest-priority source. This value survives only when no argument is passed and no
            // main view model is available.
            string deviceGroupId = PropertiesProvider.DeviceGroupSetting;
            // Check possible deviceGroup directory inside a current profile resource folder
            if (string.IsNullOrEmpty(newDeviceGroupId))
            {
                // A new locator is created just to reach the main view model. The null check below
                // covers the case where no main view model exists, and then the setting value from
                // above stays in place.
                MainVM vm = new ViewModelLocator().MainVmOrDefault;
                if (vm != null)
                {
                    // When a main view model exists, the device group of its current document
                    // overrides the stored setting.
                    deviceGroupId = vm.Document.DeviceGroupId;
                }
            }
            else
            {
                // An explicit argument takes precedence over both the document and the stored
                // setting.
                deviceGroupId = newDeviceGroupId;
            }

            // Example: branding "Blue", folder "Templates" and device group "G1" give
            // "C:\App\Resources\Branding\Blue\Templates\G1". Path.Combine throws
            // ArgumentNullException if deviceGroupId is null at this point, so whichever source
            // supplied it must have provided a value.
            return Path.Combine(brandingDefaultPathAbsolute, resourceFolderName, deviceGroupId);
        }

        /// <summary>
        /// Absolute path to the default branding.
        /// </summary>
        public static string DefaultBrandingPathAbsolute()
        {
            // Independent of the configured branding name. The result is always the Default folder
            // under Resources\Branding next to the executable.
            return Path.Combine(AppInfo.Paths.ExecutingDir, "Resources\\Branding", DefaultBrandingName);
        }

        /// <summary>
        /// Static field initializers run in textual order. These two path fields must therefore
        /// stay above every icon, image and cursor field. If they were declared below, GetIcon and
        /// the other loaders would see null here, Path.Combine would throw, and the whole class
        /// would fail to initialize. The value is taken once, so later changes to the branding name
        /// do not affect assets loaded through these fields.
        /// </summary>
        private static readonly string CurrentBrandingPath = CurrentBrandingPathAbsolute();
        /// <summary>
        /// Cached for the same reason as the field above. It is the fallback root for all three
        /// loaders.
        /// </summary>
        private static readonly string DefaultBrandingPath = DefaultBrandingPathAbsolute();
        #region Icons

        /// <summary>
        /// Builds an absolute file URI for an icon inside the Icons subfolder of either the default
        /// or the current branding, using the cached paths rather than recomputing them.
        /// </summary>
        private static Uri GetIconUri(string iconName, bool defaultBranding)
        {
            string brandingPath = defaultBranding ? DefaultBrandingPath : CurrentBrandingPath;
            // Example: iconName "print-16x16.png" with the current branding "Blue" gives a file
            // URI for "C:\App\Resources\Branding\Blue\Icons\print-16x16.png".
            return new Uri(Path.Combine(brandingPath, "Icons", iconName), UriKind.Absolute);
        }

        /// <summary>
        /// Loads an icon by file name, preferring the current branding and falling back to the
        /// default branding. It returns null if neither attempt succeeds, and only IOException is
        /// caught. This method runs once per icon field during class initialization, so every
        /// missing file costs extra existence checks at startup.
        /// </summary>
        public static BitmapImage GetIcon(string iconName)
        {
            // Both URIs are built up front because the default one is needed again in the second
            // try block below, even when the first choice was not swapped.
            Uri uri = GetIconUri(iconName, false);
            Uri uriDefault = GetIconUri(iconName, true);

            // The swap happens only when the current-branding file is missing and the default file
            // exists. If both are missing, uri keeps the current-branding location, the first load
            // attempt fails, and the second attempt retries with the default.
            if (!File.Exists(uri.AbsolutePath))
            {
                if (File.Exists(uriDefault.AbsolutePath))
                {
                    uri = uriDefault;
                }
            }

            // First attempt, using whichever URI the existence check selected. An IOException here
            // is swallowed so the default can be tried next.
            try
            {
                return new BitmapImage(uri);
            }
            catch (IOException)
            {
                //File not found or other error
            }

            // Second attempt with the default-branding URI. If uri was already swapped to the
            // default above, this repeats the same file, so a failure here means the icon is
            // unavailable in both locations.
            try
            {
                return new BitmapImage(uriDefault);
            }
            catch (IOException)
            {
                //File not found or other error
            }

            // Reached only when both loads raised IOException. The icon field then holds null, and
            // anything bound to it shows no image. No error is reported, unlike GetImage.
            return null;
        }

        // SafePLC Start

        public static readonly ImageSource Icon_SafePLC_16 = GetIcon("SafePLC-16x16.png");
        /// <summary>
        /// Every icon comes as a pair of fields, suffixed _16 and _32, loaded from the matching
        /// file in the Icons folder. Each initializer runs once, in declaration order, the first
        /// time the class is used. Adding an icon means adding a field and placing the file at
        /// least in the Default branding, so the fallback can find it.
        /// </summary>
        public static readonly ImageSource Icon_SafePLC_32 = GetIcon("SafePLC-32x32.png");

        public static readonly ImageSource Icon_DefaultIcon_16 = GetIcon("default_icon-16x16.png");
        public static readonly ImageSource Icon_DefaultIcon_32 = GetIcon("default_icon-32x32.png");

        public static readonly ImageSource Icon_World_16 = GetIcon("icon_world_16x16.png");
        public static readonly ImageSource Icon_World_32 = GetIcon("icon_world_32x32.png");

        public static readonly ImageSource Icon_NewDocument_16 = GetIcon("new_document-16x16.png");
        public static readonly ImageSource Icon_NewDocument_32 = GetIcon("new_document-32x32.png");

        public static readonly ImageSource Icon_OpenDocument_16 = GetIcon("open_document-16x16.png");
        public static readonly ImageSource Icon_OpenDocument_32 = GetIcon("open_document-32x32.png");

        public static readonly ImageSource Icon_SaveDocument_16 = GetIcon("save_document-16x16.png");
        public static readonly ImageSource Icon_SaveDocument_32 = GetIcon("save_document-32x32.png");

        public static readonly ImageSource Icon_SaveAsDocument_16 = GetIcon("save_as_document-16x16.png");
        public static readonly ImageSource Icon_SaveAsDocument_32 = GetIcon("save_as_document-32x32.png");

        public static readonly ImageSource Icon_Print_16 = GetIcon("print-16x16.png");
        public static readonly ImageSource Icon_Print_32 = GetIcon("print-32x32.png");

        public static readonly ImageSource Icon_PrintPreview_16 = GetIcon("print_preview-16x16.png");
        public static readonly ImageSource Icon_PrintPreview_32 = GetIcon("print_preview-32x32.png");

        public static readonly ImageSource Icon_ExportLibrary_16 = GetIcon("export_library-16x16.png");
        public static readonly ImageSource Icon_ExportLibrary_32 = GetIcon("export_library-32x32.png");

        public static readonly ImageSource Icon_ImportPatch_16 = GetIcon("import_patch-16x16.png");
        public static readonly ImageSource Icon_ImportPatch_32 = GetIcon("import_patch-32x32.png");

        public static readonly ImageSource Icon_Settings_16 = GetIcon("settings-16x16.png");
        public static readonly ImageSource Icon_Settings_32 = GetIcon("settings-32x32.png");

        public static readonly ImageSource Icon_Help_16 = GetIcon("help-16x16.png");
        public static readonly ImageSource Icon_Help_32 = GetIcon("help-32x32.png");

        public static readonly ImageSource Icon_About_16 = GetIcon("about-16x16.png");
        public static readonly ImageSource Icon_About_32 = GetIcon("about-32x32.png");

        public static readonly ImageSource Icon_Exit_16 = GetIcon("exit-16x16.png");
        public static readonly ImageSource Icon_Exit_32 = GetIcon("exit-32x32.png");

        public static readonly ImageSource Icon_Delete_16 = GetIcon("delete-16x16.png");
        public static readonly ImageSource Icon_Delete_32 = GetIcon("delete-32x32.png");

        public static readonly ImageSource Icon_AddNewScheme_16 = GetIcon("add_new_scheme-16x16.png");
        public static readonly ImageSource Icon_AddNewScheme_32 = GetIcon("add_new_scheme-32x32.png");

        public static readonly ImageSource Icon_AddNewSheet_16 = GetIcon("add_new_sheet-16x16.png");
        public static readonly ImageSource Icon_AddNewSheet_32 = GetIcon("add_new_sheet-32x32.png");

        public static readonly ImageSource Icon_Document_16 = GetIcon("document-16x16.png");
        public static readonly ImageSource Icon_Document_32 = GetIcon("document-32x32.png");

        public static readonly ImageSource Icon_Scheme_16 = GetIcon("scheme-16x16.png");
        public static readonly ImageSource Icon_Scheme_32 = GetIcon("scheme-32x32.png");

        public static readonly ImageSource Icon_Sheet_16 = GetIcon("sheet-16x16.png");
        public static readonly ImageSource Icon_Sheet_32 = GetIcon("sheet-32x32.png");

        public static readonly ImageSource Icon_Item_16 = GetIcon("item-16x16.png");
        public static readonly ImageSource Icon_Item_32 = GetIcon("item-32x32.png");

        public static readonly ImageSource Icon_Point_16 = GetIcon("point-16x16.png");
        public static readonly ImageSource Icon_Point_32 = GetIcon("point-32x32.png");

        public static readonly ImageSource Icon_Connection_16 = GetIcon("connection-16x16.png");
        public static readonly ImageSource Icon_Connection_32 = GetIcon("connection-32x32.png");

        public static readonly ImageSource Icon_Connector_16 = GetIcon("connector-16x16.png");
        public static readonly ImageSource Icon_Connector_32 = GetIcon("connector-32x32.png");

        public static readonly ImageSource Icon_LibraryFolder_16 = GetIcon("library_folder-16x16.png");
        public static readonly ImageSource Icon_LibraryFolder_32 = GetIcon("library_folder-32x32.png");

        public static readonly ImageSource Icon_LibraryFolderMasterDevice_16 = GetIcon("library_folder_master_device-16x16.png");
        public static readonly ImageSource Icon_LibraryFolderMasterDevice_32 = GetIcon("library_folder_master_device-32x32.png");

        public static readonly ImageSource Icon_LibraryFolderSlaveDevice_16 = GetIcon("library_folder_slave_device-16x16.png");
        public static readonly ImageSource Icon_LibraryFolderSlaveDevice_32 = GetIcon("library_folder_slave_device-32x32.png");

        public static readonly ImageSource Icon_LibraryDefaultElement_16 = GetIcon("library_default_element-16x16.png");
        public static readonly ImageSource Icon_LibraryDefaultElement_32 = GetIcon("library_default_element-32x32.png");

        public static readonly ImageSource Icon_Cut_16 = GetIcon("cut-16x16.png");
        public static readonly ImageSource Icon_Cut_32 = GetIcon("cut-32x32.png");

        public static readonly ImageSource Icon_Copy_16 = GetIcon("copy-16x16.png");
        public static readonly ImageSource Icon_Copy_32 = GetIcon("copy-32x32.png");

        public static readonly ImageSource Icon_Paste_16 = GetIcon("paste-16x16.png");
        public static readonly ImageSource Icon_Paste_32 = GetIcon("paste-32x32.png");

        public static readonly ImageSource Icon_Zoom_16 = GetIcon("zoom-16x16.png");
        public static readonly ImageSource Icon_Zoom_32 = GetIcon("zoom-32x32.png");

        public static readonly ImageSource Icon_ZoomIn_16 = GetIcon("zoom_in-16x16.png");
        public static readonly ImageSource Icon_ZoomIn_32 = GetIcon("zoom_in-32x32.png");

        public static readonly ImageSource Icon_ZoomOut_16 = GetIcon("zoom_out-16x16.png");
        public static readonly ImageSource Icon_ZoomOut_32 = GetIcon("zoom_out-32x32.png");

        public static readonly ImageSource Icon_ZoomAll_16 = GetIcon("zoom_all-16x16.png");
        public static readonly ImageSource Icon_ZoomAll_32 = GetIcon("zoom_all-32x32.png");

        public static readonly ImageSource Icon_InfoDisplay_16 = GetIcon("info_display-16x16.png");
        public static readonly ImageSource Icon_InfoDisplay_32 = GetIcon("info_display-32x32.png");

        public static readonly ImageSource Icon_Pan_16 = GetIcon("pan-16x16.png");
        public static readonly ImageSource Icon_Pan_32 = GetIcon("pan-32x32.png");

        public static readonly ImageSource Icon_Auto_Arrange_16 = GetIcon("auto_arrange-16x16.png");
        public static readonly ImageSource Icon_Auto_Arrange_32 = GetIcon("auto_arrange-32x32.png");

        /// <summary>
        /// These alignment files use an underscore before the size, as in "leftalign_16x16.png",
        /// rather than the hyphen most other icons use. The file name passed here must match the
        /// file on disk exactly.
        /// </summary>
        public static readonly ImageSource Icon_Left_Align_16 = GetIcon("leftalign_16x16.png");
        public static readonly ImageSource Icon_Left_Align_32 = GetIcon("leftalign_32x32.png");

        public static readonly ImageSource Icon_Right_Align_16 = GetIcon("rightalign_16x16.png");
        public static readonly ImageSource Icon_Right_Align_32 = GetIcon("rightalign_32x32.png");

        public static readonly ImageSource Icon_Input_Align_16 = GetIcon("InputAlign_16x16.png");
        public static readonly ImageSource Icon_Input_Align_32 = GetIcon("InputAlign_32x32.png");

        public static readonly ImageSource Icon_Terminal_Align_16 = GetIcon("TerminalAlign_16x16.png");
        public static readonly ImageSource Icon_Terminal_Align_32 = GetIcon("TerminalAlign_32x32.png");

        public static readonly ImageSource Icon_Output_Align_16 = GetIcon("OutputAlign_16x16.png");
        public static readonly ImageSource Icon_Output_Align_32 = GetIcon("OutputAlign_32x32.png");

        public static readonly ImageSource Icon_Re_Arrange_16 = GetIcon("re_arrange-16x16.png");
        public static readonly ImageSource Icon_Re_Arrange_32 = GetIcon("re_arrange-32x32.png");

        /// <summary>
        /// This pair uses a bare size suffix, "_16" and "_32", instead of the "-16x16" pattern.
        /// </summary>
        public static readonly ImageSource Icon_PSC1_Konfig_16 = GetIcon("PSC1_Konfig_16.png");
        public static readonly ImageSource Icon_PSC1_Konfig_32 = GetIcon("PSC1_Konfig_32.png");

        public static readonly ImageSource Icon_Text_16 = GetIcon("text-16x16.png");
        public static readonly ImageSource Icon_Text_32 = GetIcon("text-32x32.png");

        public static readonly ImageSource Icon_Title_16 = GetIcon("title-16x16.png");
        public static readonly ImageSource Icon_Title_32 = GetIcon("title-32x32.png");

        public static readonly ImageSource Icon_Refresh_16 = GetIcon("refresh-16x16.png");
        public static readonly ImageSource Icon_Refresh_32 = GetIcon("refresh-32x32.png");

        public static readonly ImageSource Icon_Undo_16 = GetIcon("undo-16x16.png");
        public static readonly ImageSource Icon_Undo_32 = GetIcon("undo-32x32.png");

        public static readonly ImageSource Icon_Redo_16 = GetIcon("redo-16x16.png");
        public static readonly ImageSource Icon_Redo_32 = GetIcon("redo-32x32.png");

        public static readonly ImageSource Icon_MoveLeft_16 = GetIcon("move_left-16x16.png");
        public static readonly ImageSource Icon_MoveLeft_32 = GetIcon("move_left-32x32.png");

        public static readonly ImageSource Icon_MoveRight_16 = GetIcon("move_right-16x16.png");
        public static readonly ImageSource Icon_MoveRight_32 = GetIcon("move_right-32x32.png");

        public static readonly ImageSource Icon_MasterDevice_16 = GetIcon("master_device-16x16.png");
        public static readonly ImageSource Icon_MasterDevice_32 = GetIcon("master_device-32x32.png");

        public static readonly ImageSource Icon_Peripherals_16 = GetIcon("peripherals-16x16.png");
        public static readonly ImageSource Icon_Peripherals_32 = GetIcon("peripherals-32x32.png");

        public static readonly ImageSource Icon_Slave_16 = GetIcon("slave-16x16.png");
        public static readonly ImageSource Icon_Slave_32 = GetIcon("slave-32x32.png");

        public static readonly ImageSource Icon_Complex_16 = GetIcon("complex-16x16.png");
        public static readonly ImageSource Icon_Complex_32 = GetIcon("complex-32x32.png");

        public static readonly ImageSource Icon_Complex_Peripherals_16 = GetIcon("complex_peripherals-16x16.png");
        public static readonly ImageSource Icon_Complex_Peripherals_32 = GetIcon("complex_peripherals-32x32.png");

        public static readonly ImageSource Icon_Input_Peripherals_16 = GetIcon("input_peripherals-16x16.png");
        public static readonly ImageSource Icon_Input_Peripherals_32 = GetIcon("input_peripherals-32x32.png");

        public static readonly ImageSource Icon_Output_Peripherals_16 = GetIcon("output_peripherals-16x16.png");
        public static readonly ImageSource Icon_Output_Peripherals_32 = GetIcon("output_peripherals-32x32.png");

        /// <summary>
        /// The field name says Encoder, but it loads the sensor_peripherals files. A branding that
        /// replaces this icon must supply files with the sensor_peripherals names.
        /// </summary>
        public static readonly ImageSource Icon_Encoder_Peripherals_16 = GetIcon("sensor_peripherals-16x16.png");
        public static readonly ImageSource Icon_Encoder_Peripherals_32 = GetIcon("sensor_peripherals-32x32.png");

        public static readonly ImageSource Icon_SDBusGroup_Folder_16 = GetIcon("folder_sdbus_groups-16x16.png");
        public static readonly ImageSource Icon_SDBusGroup_Folder_32 = GetIcon("folder_sdbus_groups-32x32.png");

        public static readonly ImageSource Icon_Communication_16 = GetIcon("communication-16x16.png");
        public static readonly ImageSource Icon_Communication_32 = GetIcon("communication-32x32.png");

        public static readonly ImageSource Icon_Compiled_16 = GetIcon("compiled-16x16.png");
        public static readonly ImageSource Icon_Compiled_32 = GetIcon("compiled-32x32.png");

        public static readonly ImageSource Icon_Not_Compiled_16 = GetIcon("not_compiled-16x16.png");
        public static readonly ImageSource Icon_Not_Compiled_32 = GetIcon("not_compiled-32x32.png");

        public static readonly ImageSource Icon_PMT_Export_16 = GetIcon("pmt_export-16x16.png");
        public static readonly ImageSource Icon_PMT_Export_32 = GetIcon("pmt_export-32x32.png");

        public static readonly ImageSource Icon_Activate_License_16 = GetIcon("activate_license-16x16.png");
        public static readonly ImageSource Icon_Activate_License_32 = GetIcon("activate_license-32x32.png");

        public static readonly ImageSource Icon_Group_16 = GetIcon("group-16x16.png");
        public static readonly ImageSource Icon_Group_32 = GetIcon("group-32x32.png");

        public static readonly ImageSource Icon_Logic_16 = GetIcon("logic-16x16.png");
        public static readonly ImageSource Icon_Logic_32 = GetIcon("logic-32x32.png");

        public static readonly ImageSource Icon_Safe_Functions_16 = GetIcon("safe_functions-16x16.png");
        public static readonly ImageSource Icon_Safe_Functions_32 = GetIcon("safe_functions-32x32.png");

        public static readonly ImageSource Icon_Arrow_Right_Light_16 = GetIcon("arrow_right_light-16x16.png");
        public static readonly ImageSource Icon_Arrow_Right_Light_32 = GetIcon("arrow_right_light-32x32.png");

        public static readonly ImageSource Icon_Arrow_Right_Dark_16 = GetIcon("arrow_right_dark-16x16.png");
        public static readonly ImageSource Icon_Arrow_Right_Dark_32 = GetIcon("arrow_right_dark-32x32.png");

        public static readonly ImageSource Icon_Close_Button_Light_16 = GetIcon("close_button_light-16x16.png");
        public static readonly ImageSource Icon_Close_Button_Light_32 = GetIcon("close_button_light-32x32.png");

        public static readonly ImageSource Icon_Close_Button_Dark_16 = GetIcon("close_button_dark-16x16.png");
        public static readonly ImageSource Icon_Close_Button_Dark_32 = GetIcon("close_button_dark-32x32.png");

        public static readonly ImageSource Icon_Not_In_Functional_Scheme_16 = GetIcon("not_in_functional_scheme-16x16.png");
        public static readonly ImageSource Icon_Not_In_Functional_Scheme_32 = GetIcon("not_in_functional_scheme-32x32.png");

        public static readonly ImageSource Icon_Axis_16 = GetIcon("axis-16x16.png");
        public static readonly ImageSource Icon_Axis_32 = GetIcon("axis-32x32.png");

        public static readonly ImageSource Icon_Terminals_16 = GetIcon("terminals-16x16.png");
        public static readonly ImageSource Icon_Terminals_32 = GetIcon("terminals-32x32.png");

        public static readonly ImageSource Icon_Network_16 = GetIcon("network-16x16.png");
        public static readonly ImageSource Icon_Network_32 = GetIcon("network-32x32.png");

        public static readonly ImageSource Icon_Print_Actual_Size_16 = GetIcon("print_actual_size-16x16.png");
        public static readonly ImageSource Icon_Print_Actual_Size_32 = GetIcon("print_actual_size-32x32.png");

        public static readonly ImageSource Icon_Print_Page_Width_16 = GetIcon("print_page_width-16x16.png");
        public static readonly ImageSource Icon_Print_Page_Width_32 = GetIcon("print_page_width-32x32.png");

        public static readonly ImageSource Icon_Print_Whole_Page_16 = GetIcon("print_whole_page-16x16.png");
        public static readonly ImageSource Icon_Print_Whole_Page_32 = GetIcon("print_whole_page-32x32.png");

        public static readonly ImageSource Icon_Print_Two_Pages_16 = GetIcon("print_two_pages-16x16.png");
        public static readonly ImageSource Icon_Print_Two_Pages_32 = GetIcon("print_two_pages-32x32.png");

        public static readonly ImageSource Icon_Print_Printer_16 = GetIcon("print_printer-16x16.png");
        public static readonly ImageSource Icon_Print_Printer_32 = GetIcon("print_printer-32x32.png");

        public static readonly ImageSource Icon_Print_Printer_Default_16 = GetIcon("print_printer_default-16x16.png");
        public static readonly ImageSource Icon_Print_Printer_Default_32 = GetIcon("print_printer_default-32x32.png");

        public static readonly ImageSource Icon_Print_Printer_Network_16 = GetIcon("print_printer_network-16x16.png");
        public static readonly ImageSource Icon_Print_Printer_Network_32 = GetIcon("print_printer_network-32x32.png");

        public static readonly ImageSource Icon_Print_Printer_Fax_16 = GetIcon("print_printer_fax-16x16.png");
        public static readonly ImageSource Icon_Print_Printer_Fax_32 = GetIcon("print_printer_fax-32x32.png");

        public static readonly ImageSource Icon_Print_Landscape_16 = GetIcon("print_landscape-16x16.png");
        public static readonly ImageSource Icon_Print_Landscape_32 = GetIcon("print_landscape-32x32.png");

        public static readonly ImageSource Icon_Print_Portrait_16 = GetIcon("print_portrait-16x16.png");
        public static readonly ImageSource Icon_Print_Portrait_32 = GetIcon("print_portrait-32x32.png");

        public static readonly ImageSource Icon_Print_Margins_16 = GetIcon("print_margins-16x16.png");
        public static readonly ImageSource Icon_Print_Margins_32 = GetIcon("print_margins-32x32.png");

        public static readonly ImageSource Icon_Print_Grid_16 = GetIcon("print_grid-16x16.png");
        public static readonly ImageSource Icon_Print_Grid_32 = GetIcon("print_grid-32x32.png");

        public static readonly ImageSource Icon_Start_16 = GetIcon("start-16x16.png");
        public static readonly ImageSource Icon_Start_32 = GetIcon("start-32x32.png");

        public static readonly ImageSource Icon_Stop_16 = GetIcon("stop-16x16.png");
        public static readonly ImageSource Icon_Stop_32 = GetIcon("stop-32x32.png");

        public static readonly ImageSource Icon_Connected_16 = GetIcon("connected-16x16.png");
        public static readonly ImageSource Icon_Connected_32 = GetIcon("connected-32x32.png");

        public static readonly ImageSource Icon_Connected_Blue_16 = GetIcon("connected_blue-16x16.png");
        public static readonly ImageSource Icon_Connected_Blue_32 = GetIcon("connected_blue-32x32.png");

        public static readonly ImageSource Icon_Disconnected_16 = GetIcon("disconnected-16x16.png");
        public static readonly ImageSource Icon_Disconnected_32 = GetIcon("disconnected-32x32.png");

        public static readonly ImageSource Icon_Scope_16 = GetIcon("scope-16x16.png");
        public static readonly ImageSource Icon_Scope_32 = GetIcon("scope-32x32.png");

        public static readonly ImageSource Icon_Connection_Settings_16 = GetIcon("connection_settings-16x16.png");
        public static readonly ImageSource Icon_Connection_Settings_32 = GetIcon("connection_settings-32x32.png");

        public static readonly ImageSource Icon_Diagnostics_16 = GetIcon("diagnostics-16x16.png");
        public static readonly ImageSource Icon_Diagnostics_32 = GetIcon("diagnostics-32x32.png");

        public static readonly ImageSource Icon_Key_16 = GetIcon("key-16x16.png");
        public static readonly ImageSource Icon_Key_32 = GetIcon("key-32x32.png");

        public static readonly ImageSource Icon_Send_File_16 = GetIcon("send_file-16x16.png");
        public static readonly ImageSource Icon_Send_File_32 = GetIcon("send_file-32x32.png");

        public static readonly ImageSource Icon_Validate_16 = GetIcon("validate-16x16.png");
        public static readonly ImageSource Icon_Validate_32 = GetIcon("validate-32x32.png");

        public static readonly ImageSource Icon_Xls_File_16 = GetIcon("xls_file-16x16.png");
        public static readonly ImageSource Icon_Xls_File_32 = GetIcon("xls_file-32x32.png");

        public static readonly ImageSource Icon_Generate_Report_16 = GetIcon("generate_report-16x16.png");
        public static readonly ImageSource Icon_Generate_Report_32 = GetIcon("generate_report-32x32.png");

        public static readonly ImageSource Icon_Lock_Config_16 = GetIcon("lock_config-16x16.png");
        public static readonly ImageSource Icon_Lock_Config_32 = GetIcon("lock_config-32x32.png");

        public static readonly ImageSource Icon_Send_Pdf_16 = GetIcon("send_pdf-16x16.png");
        public static readonly ImageSource Icon_Send_Pdf_32 = GetIcon("send_pdf-32x32.png");

        public static readonly ImageSource Icon_Send_Prf_16 = GetIcon("send_prf-16x16.png");
        public static readonly ImageSource Icon_Send_Prf_32 = GetIcon("send_prf-32x32.png");

        public static readonly ImageSource Icon_Send_Smf_16 = GetIcon("send_smf-16x16.png");
        public static readonly ImageSource Icon_Send_Smf_32 = GetIcon("send_smf-32x32.png");

        public static readonly ImageSource Icon_Send_Serial_16 = GetIcon("send_serial-16x16.png");
        public static readonly ImageSource Icon_Send_Serial_32 = GetIcon("send_serial-32x32.png");

        public static readonly ImageSource Icon_Send_Network_Config_16 = GetIcon("send_network_config-16x16.png");
        public static readonly ImageSource Icon_Send_Network_Config_32 = GetIcon("send_network_config-32x32.png");

        // Password Profiles & Management
        public static readonly ImageSource Icon_User_Lock_16 = GetIcon("user_lock-16x16.png");
        public static readonly ImageSource Icon_User_Lock_32 = GetIcon("user_lock-32x32.png");
        public static readonly ImageSource Icon_Unlock_16 = GetIcon("unlock-16x16.png");
        public static readonly ImageSource Icon_Unlock_32 = GetIcon("unlock-32x32.png");
        public static readonly ImageSource Icon_Lock_16 = GetIcon("lock-16x16.png");
        public static readonly ImageSource Icon_Lock_32 = GetIcon("lock-32x32.png");
        /// <summary>
        /// Only a 32-pixel variant exists for this icon. There is no matching _16 field.
        /// </summary>
        public static readonly ImageSource Icon_Hidden_32 = GetIcon("hidden-32x32.png");

        //AddOn Drag Drop
        public static readonly ImageSource Icon_Add_Function_Block_16 = GetIcon("add_function_block-16x16.png");
        public static readonly ImageSource Icon_Add_Function_Block_32 = GetIcon("add_function_block-32x32.png");

        //Library browser icons
        public static readonly ImageSource Icon_Library_Icons_Large_16 = GetIcon("library_icons_large-16x16.png");
        public static readonly ImageSource Icon_Library_Icons_Large_32 = GetIcon("library_icons_large-32x32.png");
        public static readonly ImageSource Icon_Library_Icons_Small_16 = GetIcon("library_icons_small-16x16.png");
        public static readonly ImageSource Icon_Library_Icons_Small_32 = GetIcon("library_icons_small-32x32.png");
        public static readonly ImageSource Icon_BrowserFiltered_16 = GetIcon("browser_filtered-16x16.png");
        public static readonly ImageSource Icon_BrowserFiltered_32 = GetIcon("browser_filtered-32x32.png");
        public static readonly ImageSource Icon_BrowserShowAll_16 = GetIcon("browser_show_all-16x16.png");
        public static readonly ImageSource Icon_BrowserShowAll_32 = GetIcon("browser_show_all-32x32.png");
        public static readonly ImageSource Icon_BrowserResetFilter_16 = GetIcon("browser_reset_filter-16x16.png");
        public static readonly ImageSource Icon_BrowserResetFilter_32 = GetIcon("browser_reset_filter-32x32.png");

        //FirmwareUpdateService , SMC|SDCard Icons and DonlgeFree Icon
        public static readonly ImageSource Icon_Update_16 = GetIcon("UpdateIcon3-16x16.png");
        public static readonly ImageSource Icon_Update_32 = GetIcon("UpdateIcon3-32x32.png");
        public static readonly ImageSource Icon_Update_Error_16 = GetIcon("UpdateIconError-16x16.png");
        public static readonly ImageSource Icon_Update_Error_32 = GetIcon("UpdateIconError-32x32.png");
        /// <summary>
        /// The SD card files are not square, 16x14 and 32x28, but the fields keep the _16 and _32
        /// suffixes of the other pairs.
        /// </summary>
        public static readonly ImageSource Icon_SDCard_16 = GetIcon("SDCardIcon-16x14.png");
        public static readonly ImageSource Icon_SDCard_32 = GetIcon("SDCardIcon-32x28.png");
        public static readonly ImageSource Icon_Donglefree_16 = GetIcon("dongleFree-16x16.png");
        public static readonly ImageSource Icon_Donglefree_32 = GetIcon("dongleFree-32x32.png");

        //PSC1 / SafePLC2 Import Group Icons
        public static readonly ImageSource Icon_ImportGroup_16 = GetIcon("ImportGroup-16x16.png");
        public static readonly ImageSource Icon_ImportGroup_32 = GetIcon("ImportGroup-32x32.png");

        //IPAdministrator
        public static readonly ImageSource Icon_IPAdmin_16 = GetIcon("IPAdminIcon3-16x16.png");
        public static readonly ImageSource Icon_IPAdmin_32 = GetIcon("IPAdminIcon3-32x32.png");

        /// <summary>
        /// A single icon with no size in its file name and only a _32 field.
        /// </summary>
        public static readonly ImageSource Icon_QuickAccessExample_32 = GetIcon("UpdateIcon_withHint.png");
        #endregion
        #region Images

        /// <summary>
        /// Declared after the cached path fields, so GetImage can use them during initialization.
        /// GetImage is a method, so its position further down does not matter for initialization
        /// order.
        /// </summary>
        public static readonly ImageSource Image_AboutApplicationLogo = GetImage("about_application_logo.png");

        /// <summary>
        /// Same scheme as GetIconUri, but it points into the Images subfolder of the selected
        /// branding.
        /// </summary>
        private static Uri GetImageUri(string imageName, bool defaultBranding)
        {
            string brandingPath = defaultBranding ? DefaultBrandingPath : CurrentBrandingPath;
            // Example: "about_application_logo.png" with the default branding gives a file URI for
            // "C:\App\Resources\Branding\Default\Images\about_application_logo.png".
            return new Uri(Path.Combine(brandingPath, "Images", imageName), UriKind.Absolute);
        }

        /// <summary>
        /// Follows the same current-then-default fallback as GetIcon. The difference is that a
        /// final failure is reported through the application's dialog provider, unless the code
        /// runs in the designer.
        /// </summary>
        private static BitmapImage GetImage(string imageName)
        {
            Uri uriCurrent = GetImageUri(imageName, false);
            Uri uriDefault = GetImageUri(imageName, true);

            // Fail if current branding doesn't have this image: fall back to the one from default branding.
            if (!File.Exists(uriCurrent.AbsolutePath) && File.Exists(uriDefault.AbsolutePath))
            {
                // If neither file exists, uriCurrent stays at the current-branding location, so
                // the first load fails and the default is tried below.
                uriCurrent = uriDefault;
            }

            // First attempt with the selected URI. An IOException falls through to the
            // default-branding retry.
            try
            {
                return new BitmapImage(uriCurrent);
            }
            catch (IOException)
            {
                //File not found or other error
            }

            // Retry with the default-branding URI. If uriCurrent was already swapped to the
            // default, this loads the same file a second time.
            try
            {
                return new BitmapImage(uriDefault);
            }
            catch (IOException)
            {
                //File not found or other error
                if (!IsInDesignModeStatic)
                {
                    // The message shows uriCurrent, which after the swap above may already be the
                    // default-branding URI rather than the current-branding one. This call happens
                    // during static initialization of the class, so it depends on
                    // SafePlcApi.Current being available at that moment.
                    SafePlcApi.Current.SimpleDialogProvider.ShowError("Image: " + uriCurrent + " not found!", true);
                }
            }

            // Reached after both attempts fail. The image field then holds null.
            return null;
        }

        #endregion
        #region Cursors

        /// <summary>
        /// Cursor files are loaded from the Cursors subfolder with the same current-then-default
        /// order. Like the icons, these run once at class initialization and stay null if no file
        /// could be loaded.
        /// </summary>
        public static readonly Cursor OpenHand = GetCursor("pan_cursor_open.cur");
        public static readonly Cursor ClosedHand = GetCursor("pan_cursor_closed.cur");
        public static readonly Cursor AddCursor = GetCursor("add_cursor.cur");

        /// <summary>
        /// Unlike the icon and image loaders, no existence check is made first. The
        /// current-branding file is tried directly, and the exception type decides whether the
        /// default branding is tried.
        /// </summary>
        private static Cursor GetCursor(string cursorName)
        {
            try
            {
                // A plain file-system path is built here rather than a URI, because the Cursor
                // constructor used below takes a file name.
                string uriCurrent = Path.Combine(CurrentBrandingPath, "Cursors", cursorName);
                return new Cursor(uriCurrent);
            }
            catch (Exception e)
            {
                // Only IOException and Win32Exception lead to the default-branding retry. Any
                // other exception skips the retry, and the method returns null straight away.
                if (e is IOException || e is Win32Exception)
                {
                    try
                    {
                        // Retry in the default branding. Any exception from this attempt is
                        // swallowed, and the method falls through to return null.
                        string uriDefault = Path.Combine(DefaultBrandingPath, "Cursors", cursorName);
                        return new Cursor(uriDefault);
                    }
                    catch (Exception)
                    {
                        // Cursor not found in default branding either
                    }
                }
            }

            // Reached when the current-branding load failed and either the retry failed or the
            // exception type did not qualify for a retry. No dialog is shown for a missing cursor.
            return null;
        }

        #endregion
        #region Helpers

        /// <summary> Check if we are in design mode.
        /// (To avoid to access Application-Ressources in Stuido designer.) </summary>
        public static bool IsInDesignModeStatic
        {
            // Computed on first read and cached in _isInDesignMode, so the descriptor lookup
            // happens only once per process.
            get
            {
                // HasValue is false only before the first read, because the field starts as null
                // and is assigned just here.
                if (!_isInDesignMode.HasValue)
                {
                    DependencyProperty property = DesignerProperties.IsInDesignModeProperty;
                    // This reads the default value in the metadata of IsInDesignModeProperty as
                    // registered for FrameworkElement. WPF design tools override that default to
                    // true, while at run time it stays false.
                    _isInDesignMode = (bool) DependencyPropertyDescriptor.FromProperty(property, typeof(FrameworkElement)).Metadata.DefaultValue;
                }

                // After the first read this returns the cached flag without touching WPF metadata
                // again. GetImage relies on it to suppress its error dialog in the designer.
                return _isInDesignMode.Value;
            }
        }

        #endregion
    }
}
