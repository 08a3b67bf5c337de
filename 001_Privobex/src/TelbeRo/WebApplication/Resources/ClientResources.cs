/*
 * Declares the site's stylesheets and scripts as lazily built client resources, each listing what
 * it needs loaded first. For example, cvss_chart depends on apex_charts, which in turn depends on
 * PrivobexLib's jquery and on apex_charts_css. So including cvss_chart brings in the whole chain.
 * Highlight groups the code highlighter with its stylesheet.
 */
using Privobex.Web.ClientResources;
#pragma warning disable CS1591

namespace Privobex.TelbeRo.WebApplication.Resources
{
    /// <summary>
    /// ClientResources for this assembly.
    /// </summary>
    internal static class ClientResources
    {
        /// <summary>
        /// Gets the <see cref="ClientResource"/> representing TelbeRo.css.
        /// </summary>
        public static ClientResource TelbeRo_css => TelbeRoCssLazy.Value;
        /// <summary>
        /// Gets the <see cref="ClientResource"/> representing apexcharts.css.
        /// </summary>
        public static ClientResource apex_charts_css => ApexChartsCssLazy.Value;
        /// <summary>
        /// Gets the <see cref="ClientResource"/> representing apexcharts.js.
        /// </summary>
        public static ClientResource apex_charts => ApexChartsLazy.Value;
        /// <summary>
        /// Gets the <see cref="ClientResource"/> representing cvsschart.js.
        /// </summary>
        public static ClientResource cvss_chart => CvssChartLazy.Value;

        /// <summary>
        /// Static field initializers run in textual order, but each Lazy factory runs only on first
        /// access. By then all fields are set, so a factory can safely read another property such
        /// as apex_charts_css.
        /// </summary>
        private static readonly global::System.Lazy<StylesheetResource> TelbeRoCssLazy = new(
            () => new StylesheetResource("/resources/styles/TelbeRo.css")
        );
        private static readonly global::System.Lazy<StylesheetResource> ApexChartsCssLazy = new(
            () => new StylesheetResource("/resources/scripts/apexcharts/apexcharts.css")
        );
        private static readonly global::System.Lazy<JavascriptResource> ApexChartsLazy = new(
            () => new JavascriptResource("/resources/scripts/apexcharts/apexcharts.js", PrivobexLibCR.jquery, apex_charts_css)
        );
        /// <summary>
        /// Only apex_charts is listed as a dependency; jquery and the apexcharts stylesheet come in
        /// through it.
        /// </summary>
        private static readonly global::System.Lazy<JavascriptResource> CvssChartLazy = new(
            () => new JavascriptResource("/resources/scripts/cvsschart.js", apex_charts)
        );

        internal static class Highlight
        {
            public static ClientResource vs_css => VsCssLazy.Value;
            public static ClientResource highlight_js => HighlightLazy.Value;

            private static readonly global::System.Lazy<StylesheetResource> VsCssLazy = new(
                () => new StylesheetResource("/resources/scripts/highlight/vs.css")
            );
            /// <summary>
            /// highlight.min.js lists vs.css as its dependency, so including the script also brings
            /// in its style.
            /// </summary>
            private static readonly global::System.Lazy<JavascriptResource> HighlightLazy = new(
                () => new JavascriptResource("/resources/scripts/highlight/highlight.min.js", vs_css)
            );
        }
    }
}
#pragma warning restore CS1591
