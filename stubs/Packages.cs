// Stand-in for script packages that the game names only in `using` lines (DOTween, Unity Ads,
// SgLib, ProgressBar): nothing of them is called, so each holds one empty marker type.
namespace DG.Tweening
{
	internal static class Package
	{
	}
}

namespace UnityEngine.Advertisements
{
	internal static class Package
	{
	}
}

namespace SgLib
{
	internal static class Package
	{
	}
}

namespace ProgressBar
{
	internal static class Package
	{
	}
}
