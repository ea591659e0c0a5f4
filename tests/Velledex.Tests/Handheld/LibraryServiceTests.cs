using System;
using Calculator.Interface.Views;
using Calculator.UI.Presenters;
using Microsoft.Win32;
using Velledex.Dragon.IO;
using Velledex.Dragon.Security;
using Xunit;

namespace Velledex.Tests.Handheld
{
    /// <summary>
    /// The handheld library services the HandheldLibraries example runs: the runtime's registry
    /// settings (043), the security descriptions (053/054) and the calculator presenter (015).
    /// </summary>
    public class LibraryServiceTests
    {
        private class View : IStandardCalculatorView
        {
            public string Title { get; set; }
        }

        [Fact]
        public void RuntimeRegistry_registers_the_watchdog_timeouts_and_unregisters_them()
        {
            const string key = @"Software\Velledex Process Management\Dragon\Runtime";
            bool existed = Registry.LocalMachine.OpenSubKey(key) != null;
            try
            {
                var runtime = new RuntimeRegistry(30000, 300000);
                runtime.Register();
                var read = new RuntimeRegistry();
                read.Load();
                Assert.Equal(30000u, read.HeartbeatTimeout);
                Assert.Equal(300000u, read.TomestoneTimeout);

                runtime.UnRegister();
                read.Load();
                // With the values gone, Load takes its defaults.
                Assert.Equal(60000u, read.HeartbeatTimeout);
                Assert.Equal(600000u, read.TomestoneTimeout);
            }
            finally
            {
                if (!existed)
                    Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void Security_descriptions_name_the_user_with_its_domain_and_the_group()
        {
            var id = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

            Assert.Equal(@"Name = plant\operator Id = {0f8fad5b-d9cb-469f-a165-70867728950e}", new UserInfo(id, "operator", "plant").ToString());
            Assert.Equal("Name = Technicians  Id = {0f8fad5b-d9cb-469f-a165-70867728950e}", new Group(id, "Technicians").ToString());
        }

        [Fact]
        public void Calculator_presenter_titles_its_view_and_displays()
        {
            var view = new View();

            new StandardCalculatorPresenter(view).Display();

            Assert.Equal("Standard Calculator", view.Title);
        }
    }
}
