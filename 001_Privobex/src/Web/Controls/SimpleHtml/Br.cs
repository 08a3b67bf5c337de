using Privobex.Web.Controls;

namespace Privobex.Web.Controls.SimpleHtml
{
    /// <summary>
    /// Represents the br HTML element.
    /// </summary>
    /// <seealso cref="Privobex.Web.Controls.Element" />
    public sealed class Br : Element
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Br"/> class.
        /// </summary>
        public Br()
            : base("br")
        {
        }
    }
}
