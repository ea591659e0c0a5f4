namespace Velledex.Dragon.IO
{
    using Microsoft.Win32;
    using Common.Interface;
    using Runtime.Interface;

    /// <summary>
    /// The record of an application task: besides what every task has, its entry point, its
    /// kind, the name and images the launcher shows, its setting and its start arguments.
    /// </summary>
    public class ApplicationTaskRegistry : TaskRegistry
    {
        public ApplicationTaskRegistry()
        {
            HostKind = HostType.Application;
        }

        public ApplicationTaskRegistry(string file, string guid, string assembly, string entryPoint, HostStart start,
            HostState state, string display, int processId, ApplicationType applicationKind, string focusedImage,
            string normalImage, string pressedImage, string smallImage, string setting, string path, string arguments)
            : base(file, guid, assembly, start, state, processId, path)
        {
            HostKind = HostType.Application;
            EntryPoint = entryPoint;
            Display = display;
            ApplicationKind = applicationKind;
            FocusedImage = focusedImage;
            NormalImage = normalImage;
            PressedImage = pressedImage;
            SmallImage = smallImage;
            Setting = setting;
            Arguments = arguments;
        }

        public string EntryPoint { get; set; }
        public string Display { get; set; }
        public ApplicationType ApplicationKind { get; set; }
        public string FocusedImage { get; set; }
        public string NormalImage { get; set; }
        public string PressedImage { get; set; }
        public string SmallImage { get; set; }
        public string Setting { get; set; }
        public string Arguments { get; set; }

        public override void Load(string guid)
        {
            base.Load(guid);
            RegistryKey record = OpenRegistryKey(string.Format("{0}\\{1}", KeyPath, guid), false);
            if (record == null)
                return;
            EntryPoint = record.GetValue(EntryPointValue, string.Empty).ToString();
            Display = record.GetValue(DisplayValue, string.Empty).ToString();
            ApplicationKind = (ApplicationType)record.GetValue(ApplicationKindValue, 1);
            FocusedImage = record.GetValue(FocusedImageValue, string.Empty).ToString();
            NormalImage = record.GetValue(NormalImageValue, string.Empty).ToString();
            PressedImage = record.GetValue(PressedImageValue, string.Empty).ToString();
            SmallImage = record.GetValue(SmallImageValue, string.Empty).ToString();
            Setting = record.GetValue(SettingValue, string.Empty).ToString().ToLower();
            Arguments = record.GetValue(ArgumentsValue, string.Empty).ToString();
            record.Close();
        }

        /// <summary>
        /// Writes the common record, then the application's own values into the same subkey.
        /// </summary>
        public override void Register()
        {
            base.Register();
            RegistryKey record = Registry.LocalMachine.CreateSubKey(string.Format("{0}\\{1}", KeyPath, UniqueId.ToString("N")));
            record.SetValue(EntryPointValue, EntryPoint ?? string.Empty);
            record.SetValue(DisplayValue, Display ?? string.Empty);
            record.SetValue(ApplicationKindValue, (int)ApplicationKind, RegistryValueKind.DWord);
            record.SetValue(FocusedImageValue, FocusedImage ?? string.Empty);
            record.SetValue(NormalImageValue, NormalImage ?? string.Empty);
            record.SetValue(PressedImageValue, PressedImage ?? string.Empty);
            record.SetValue(SmallImageValue, SmallImage ?? string.Empty);
            record.SetValue(SettingValue, Setting ?? string.Empty);
            record.SetValue(ArgumentsValue, Arguments ?? string.Empty);
            CloseRegistryKey(record);
        }
    }
}
