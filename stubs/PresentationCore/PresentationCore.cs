// Stand-in for WPF's PresentationCore, which Mono does not have, used only at run time under Mono (the library
// is compiled against the real reference assemblies). Mono loads a type only when the types of all its fields
// resolve, so Common.App.ApplicationHelper (registry, unit conversions, IsOnlyRun...) needs BitmapImage, the
// type of its image cache. Only the type is given: the WPF members that use it are not run here.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// WPF's bitmap image (the type only).
    /// </summary>
    public class BitmapImage
    {
    }
}
