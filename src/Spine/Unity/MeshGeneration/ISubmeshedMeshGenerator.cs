/*
 * Generation runs in two steps: GenerateInstruction turns a skeleton into an instruction, and
 * GenerateMesh turns that instruction into a mesh and materials. It also exposes a list of
 * separator slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity.MeshGeneration {

	public interface ISubmeshedMeshGenerator {
		List<Slot> Separators { get; }
		SubmeshedMeshInstruction GenerateInstruction (Skeleton skeleton);
		MeshAndMaterials GenerateMesh (SubmeshedMeshInstruction wholeMeshInstruction);
	}
}
