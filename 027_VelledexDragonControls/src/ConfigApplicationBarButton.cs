/*
 * Builds a Config application bar button from two 32x32 icons, the label "Config", and the
 * caller's page and index.
 */
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Controls
{
	public class ConfigApplicationBarButton : ApplicationBarButton, IConfigApplicationBarButton
	{
		public ConfigApplicationBarButton(IPage page, int index) : base(page, "Images.SectionTab_ConfigGray_32x32.png", "Images.SectionTab_ConfigWhite_32x32.png", index, "Config")
        {
        }
    }
}
