/*
 * Replaces the attachment in the skeleton's "face" slot with the "face" region from the face1
 * atlas at startup. A missing region clears the slot. Otherwise an existing attachment is cloned
 * and remapped onto the region, and an empty slot gets a new RegionAttachment, both at the
 * skeleton data's scale. Because replaceWithMesh is always true, the branch depends only on
 * whether the slot had an attachment.
 */
using UnityEngine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using Spine.Unity.Examples;

public class Test : MonoBehaviour
{
	[SerializeField] SpineAtlasAsset face1;

	void Start()
	{
		//获取骨骼动画组件
		SkeletonRenderer skeletonRenderer = GetComponent<SkeletonRenderer>();

		//根据图集资源GetAtlas方法获取图集文件
		var spineAtlas = face1.GetAtlas();

		//获取缩放比例
		float scale = skeletonRenderer.skeletonDataAsset.scale;

		//获取目标组件内部的插槽，内部的附件是图片
		var slot = skeletonRenderer.Skeleton.FindSlot("face");
		var attachment = slot.Attachment;

		//根据名称获取图集内部需要的区域
		var atlasRegion = spineAtlas.FindRegion("face");

		//获取是否开启Mesh替换
		bool replaceWithMesh = true;

		// a) 如果该区域不存在，清空插槽上的附件
		if (atlasRegion == null)
		{
			slot.Attachment = null;
			return;
		}
		else
		{
			//尝试获取附件的拷贝（并且同时完成映射到这个区域上）
			//无论replaceWithMesh如何设置，我们都在处理当前使用的附件的类型和类别。
			if (replaceWithMesh && attachment != null)
			{
				slot.Attachment = attachment.GetRemappedClone(atlasRegion, true, true, scale);  // 尝试获取附件拷贝，如果当前附件存在的情况下
			}
			//如果替换时没有找到任何匹配项，请创建一个区域附件。
			else
			{
				// 如果区域存在，且不需要用Mesh替换，根据图集区域信息转换成RegionAttachment
				var regionAttachment = atlasRegion.ToRegionAttachment(atlasRegion.name, scale);//将区域作为RegionAttachment获取
				slot.Attachment = regionAttachment;//将附件设置到插槽
			}
		}
	}
}
