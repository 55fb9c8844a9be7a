/*
 * Lists four attachment kinds in lowercase, valued 0 to 3 in order.
 */
namespace Spine {
	public enum AttachmentType {
		region, boundingbox, mesh, skinnedmesh
	}
}
