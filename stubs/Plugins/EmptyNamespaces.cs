// Stands in for plugins whose namespaces the game imports but from which it uses nothing: DOTween (DG.Tweening),
// HOTween (Holoville.HOTween.*), LitJson, BestHTTP (BestHTTP.SocketIO) and net.jLib.Extensions. Each namespace
// only has to exist, so each holds one internal placeholder. (DG.Tweening must not declare a public Tween: the
// game has its own global Tween.)
namespace DG.Tweening
{
	internal static class DOTweenPlaceholder
	{
	}
}

namespace Holoville.HOTween
{
	internal static class HOTweenPlaceholder
	{
	}
}

namespace Holoville.HOTween.Core
{
	internal static class HOTweenCorePlaceholder
	{
	}
}

namespace Holoville.HOTween.Core.Easing
{
	internal static class HOTweenEasingPlaceholder
	{
	}
}

namespace Holoville.HOTween.Plugins
{
	internal static class HOTweenPluginsPlaceholder
	{
	}
}

namespace Holoville.HOTween.Plugins.Extensions
{
	internal static class HOTweenExtensionsPlaceholder
	{
	}
}

namespace Holoville.HOTween.Integration
{
	internal static class HOTweenIntegrationPlaceholder
	{
	}
}

namespace LitJson
{
	internal static class LitJsonPlaceholder
	{
	}
}

namespace BestHTTP.SocketIO
{
	internal static class SocketIOPlaceholder
	{
	}
}

namespace net.jLib.Extensions
{
	internal static class JLibExtensionsPlaceholder
	{
	}
}
