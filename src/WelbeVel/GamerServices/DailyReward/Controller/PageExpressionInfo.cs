using UnityEngine.UI;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    /// <summary>
    /// A text of a daily card and the expression it shows; DailyCard.SetPageText fills in the
    /// {Titel}, {CardNumber}, {Ammount} and {Localise} placeholders.
    /// </summary>
    [System.Serializable]
    public class PageExpressionInfo
    {
        public Text PageText;
        public string PageExpression = string.Empty;
    }
}
