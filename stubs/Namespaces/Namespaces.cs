// Stand-in for namespaces of third-party packages that scripts import without using any of their
// types (EasyRoads3D, VacuumShaders Terrain To Mesh, Lean Touch, Taptic plug-in, UnitySocialNetwork,
// SimpleJSON, Boomlagoon JSON, Standard Assets image effects, Battlehub menu control, DOTween).
// C# needs a type in a namespace for it to exist, so each holds one internal placeholder.

namespace EasyRoads3D { internal static class NamespaceAnchor { } }
namespace VacuumShaders.TerrainToMesh { internal static class NamespaceAnchor { } }
namespace Lean.Touch { internal static class NamespaceAnchor { } }
namespace TapticPlugin { internal static class NamespaceAnchor { } }
namespace UnitySocialNetwork { internal static class NamespaceAnchor { } }
namespace SimpleJSON { internal static class NamespaceAnchor { } }
namespace Boomlagoon.JSON { internal static class NamespaceAnchor { } }
namespace UnityStandardAssets.ImageEffects { internal static class NamespaceAnchor { } }
namespace Battlehub.UIControls.MenuControl { internal static class NamespaceAnchor { } }
namespace DG.Tweening { internal static class NamespaceAnchor { } }
