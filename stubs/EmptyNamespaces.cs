// Stand-in: namespaces that the game's scripts import but use nothing from
// (Unity's cross-platform input, an audio tool, SQLite4Unity3d, whose calls sqlite-net serves, and Unity's serialization attributes).
namespace UnityStandardAssets.CrossPlatformInput { }
namespace AudioBuilder { }
namespace SQLite4Unity3d { }
namespace UnityEngine.Serialization { }
