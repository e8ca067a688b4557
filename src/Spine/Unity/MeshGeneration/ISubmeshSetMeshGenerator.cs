/*
 * Builds a mesh and its materials from the submesh instructions between a start and an end index,
 * with optional normals.
 */
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
	public interface ISubmeshSetMeshGenerator {
		MeshAndMaterials GenerateMesh (ExposedList<SubmeshInstruction> instructions, int startSubmesh, int endSubmesh);
		bool GenerateNormals { get; set; }
	}
}
