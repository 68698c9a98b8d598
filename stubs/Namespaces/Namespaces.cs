// Stand-in for namespaces of third-party packages that scripts import without using any of their
// types (EasyRoads3D, VacuumShaders Terrain To Mesh, Lean Touch, Taptic plug-in, UnitySocialNetwork,
// SimpleJSON, Boomlagoon JSON, Standard Assets image effects, Battlehub menu control, DOTween).
// An empty namespace declaration is enough for a using directive to find it.

namespace EasyRoads3D { }
namespace VacuumShaders.TerrainToMesh { }
namespace Lean.Touch { }
namespace TapticPlugin { }
namespace UnitySocialNetwork { }
namespace SimpleJSON { }
namespace Boomlagoon.JSON { }
namespace UnityStandardAssets.ImageEffects { }
namespace Battlehub.UIControls.MenuControl { }
namespace DG.Tweening { }
