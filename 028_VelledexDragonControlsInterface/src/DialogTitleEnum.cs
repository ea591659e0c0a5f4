namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Values are implicit, so inserting or reordering entries changes their numbers.
    /// </summary>
    public enum DialogTitleEnum
    {
        MajorMinorTitle,        //Page title with units and scrollable text, major/minor text only
        DropDownTitle,          //Parameter title (major) with value title (minor) as drop down, buttons available
        PromptedTitle,          //Title bar with prompt next to title text
        BackTitle,              //Title bar with back button displayed
        ButtonTitle,            //Title bar big button displayed next to title
    }
}
