// Stand-in for the Spine runtime's types that the game's src/Spine interfaces name. Empty: nothing in
// the game builds or reads them.
namespace Spine
{
	public class AtlasPage { }
	public class BoundingBoxAttachment { }
	public class Event { }
	public class ExposedList<T> { }
	public class MeshAttachment { }
	public class PathAttachment { }
	public class RegionAttachment { }
	public class Skeleton { }
	public class Skin { }
	public class Slot { }
}

namespace Spine.Unity.MeshGeneration
{
	public class MeshAndMaterials { }
	public class SubmeshedMeshInstruction { }
	public class SubmeshInstruction { }
}
