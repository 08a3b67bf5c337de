/*
 * Supplies the non-modal faux master page, parsed once from an HTML entry inside a zip embedded in
 * this assembly. The first access to NonModalPage runs LoadZipResource, and later accesses reuse
 * the parsed page. If that load throws, the default Lazy mode keeps the exception and rethrows it
 * on every later access.
 */
using System.IO.Compression;
using System.Reflection;
using Privobex.Web.Controls;

#nullable enable

namespace Privobex.TelbeRo.WebApplication.Resources;

public static class TelbeRoFauxMasterPages
{
    private static readonly Lazy<FauxMasterPage> nonModalPage = new(() => LoadZipResource("FauxMasterPages/NonModalPage.html"));

    public static FauxMasterPage NonModalPage => nonModalPage.Value;

    private static FauxMasterPage LoadZipResource(string name)
    {
        // Takes the first manifest resource name ending in ".PageResources.zip"; the resource's
        // prefix doesn't matter.
        var resourceName = typeof(TelbeRoFauxMasterPages).Assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".PageResources.zip"));
        if (resourceName == null)
        {
            throw new ArgumentException("An embedded resource named EmbeddedResources.PageResources.zip could not be found in " + typeof(TelbeRoFauxMasterPages).Assembly.GetName().Name + ".");
        }

        try
        {
            using var archive = new ZipArchive(typeof(TelbeRoFauxMasterPages).Assembly.GetManifestResourceStream(resourceName), ZipArchiveMode.Read);
            // name is a path inside the zip, such as "FauxMasterPages/NonModalPage.html". The
            // stream is read while the archive is still open.
            using var stream = archive.GetEntry(name).Open();
            return FauxMasterPage.Load(stream);
        }
        catch (Exception)
        {
            throw;
        }
    }
}
