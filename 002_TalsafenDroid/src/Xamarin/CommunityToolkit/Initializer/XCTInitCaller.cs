/*
 * Wraps the Community Toolkit's XCT.Init in a single instance call.
 */
using Xamarin.CommunityToolkit.Helpers;
namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()=>XCT.Init();
    }
}
