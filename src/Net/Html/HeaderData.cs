/*
 * Supplies the page title and headline text: the title is returned raw and the headline is
 * HTML-encoded inside h1 tags, with both empty when unset.
 */
namespace NORDEREN.Net.Html
{
    public class HeaderData
    {
        public string Title;
        public string Headline;

        internal string getTitle()
        {
            return Title ?? "";
        }

        internal string getHeadline()
        {
            if (string.IsNullOrEmpty(Headline)) return "";
            else return string.Format("<h1>{0}</h1>", System.Net.WebUtility.HtmlEncode(Headline));
        }
    }
}
