using System;
using System.Windows.Forms;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class UserInteractionTests
    {
        [Fact]
        public void RuntimeAnswerBecomesTheDialogResultForTheButtons()
        {
            // Without a runtime the window always answers that the user accepted.
            var interaction = new UserInteraction(new RuntimeMessageWindowNoRuntimme(Guid.NewGuid().ToString()));

            Assert.Equal(DialogResult.OK, interaction.ShowMessage("t", "c", MessageBoxButtons.OK, MessageBoxIcon.Question));
            Assert.Equal(DialogResult.OK, interaction.ShowMessage("t", "c", MessageBoxButtons.OKCancel, MessageBoxIcon.Question));
            Assert.Throws<NotSupportedException>(() => interaction.ShowMessage("t", "c", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
        }
    }
}
