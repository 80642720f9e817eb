/*
 * The kinds of Spine attachments.
 */
namespace Spine
{
	public enum AttachmentType
	{
		Region,
		Boundingbox,
		Mesh,
		Linkedmesh,
		Path
	}
}
