// Stand-in for libraries and project namespaces that src only imports: one internal placeholder type makes each namespace exist.
namespace UnityEngine.SocialPlatforms { internal class NamespaceMarker { } }
namespace Syvelix.Commons { internal class NamespaceMarker { } }
namespace Syvelix.Commons.Unity.API { internal class NamespaceMarker { } }
namespace Syvelix.Unity.IAB { internal class NamespaceMarker { } }
namespace Syvelix.Unity.IAB.Billing { internal class NamespaceMarker { } }
namespace Syvelix.Internationalization { internal class NamespaceMarker { } }
namespace Syvelix.BravaVo.UI { internal class NamespaceMarker { } }
namespace Syvelix.BravaVo.Subscribe { internal class NamespaceMarker { } }
