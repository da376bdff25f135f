/*
 * Makes clicks on this Image's mostly transparent pixels pass through; alpha hit testing needs the
 * sprite's texture to be readable.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine.Unity.Examples;

/// <summary>
/// 设置图片的透明度点击阈值
/// </summary>
public class AlphaEventSet : MonoBehaviour {
	void Start(){
		//获取图片组件并设置透明度阀门，也就是说透明度值小于0.5的部分认为是透明部分，除了此部分，点击其他的都会响应
		GetComponent<Image> ().alphaHitTestMinimumThreshold = 0.5f;
	}
}
