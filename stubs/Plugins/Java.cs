// Stand-in for Xamarin.Android's Java binding: only the type Java.Lang.Object.
namespace Java.Lang
{
    /// <summary>
    /// Empty in this stub, unlike Xamarin.Android, where this class wraps a Java object handle and
    /// is disposable.
    /// </summary>
    public class Object { }
}
