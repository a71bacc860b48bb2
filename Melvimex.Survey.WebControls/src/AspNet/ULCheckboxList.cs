using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melvimex.AspNet.Controls
{
    /// <summary>
    /// A check box list that renders its items as an unordered list (&lt;ul&gt;&lt;li&gt;), whatever
    /// layout it was given; it posts back and binds like the framework's CheckBoxList.
    /// </summary>
    public class ULCheckboxList : CheckBoxList
    {
        protected override void Render(HtmlTextWriter writer)
        {
            RepeatLayout = RepeatLayout.UnorderedList;
            RepeatDirection = RepeatDirection.Vertical;
            base.Render(writer);
        }
    }

    /// <summary>
    /// A radio button list that renders its items as an unordered list (&lt;ul&gt;&lt;li&gt;),
    /// whatever layout it was given; it posts back and binds like the framework's RadioButtonList.
    /// </summary>
    public class ULRadioButtonList : RadioButtonList
    {
        protected override void Render(HtmlTextWriter writer)
        {
            RepeatLayout = RepeatLayout.UnorderedList;
            RepeatDirection = RepeatDirection.Vertical;
            base.Render(writer);
        }
    }
}
