using System;
using UnityEngine;

/// <summary>
/// The strip of upgrade buttons ("Banner"): slides between its scene position (shown) and HIDE_X to
/// the right of it (hidden), and prices one level of each stat for the selected car. A level adds 10%
/// of the car's base stat (SelectCarInfo), paid at Global.CAR_*_PRICE a unit; e.g. car 1's life of
/// 3400 gives 340 * 5 = 1700.
/// </summary>
public class UpgradeBanner {
	private const float HIDE_X = 300f;

	private Transform trans;
	private Vector3 showPos;
	private UILabel lifeLabel, handlingLabel, nitroLabel, firepowerLabel;

	public bool isShow;

	public UpgradeBanner(Transform trans) {
		this.trans = trans;
		showPos = trans.localPosition;
		trans.localPosition = showPos + Vector3.right * HIDE_X;
		lifeLabel = trans.Find("LifeBtn/Price").GetComponent<UILabel>();
		handlingLabel = trans.Find("HandlingBtn/Price").GetComponent<UILabel>();
		nitroLabel = trans.Find("NitroBtn/Price").GetComponent<UILabel>();
		firepowerLabel = trans.Find("FirepowerBtn/Price").GetComponent<UILabel>();
	}

	private int car { get { return LocalDB.selectCar - 1; } }

	public int lifePrice { get { return Mathf.RoundToInt(Global.CAR_LIFE[car] * .1f * Global.CAR_LIFE_PRICE); } }
	public int handlingPrice { get { return Mathf.RoundToInt(Global.CAR_HANDLING[car] * .1f * Global.CAR_HANDLING_PRICE); } }
	public int nitroPrice { get { return Mathf.RoundToInt(Global.CAR_NITRO_TIME[car] * .1f * Global.CAR_NITRO_PRICE); } }
	public int firepowerPrice { get { return Mathf.RoundToInt(Global.CAR_FIREPOWER[car] * .1f * Global.CAR_FIREPOWER_PRICE); } }

	public void Show() {
		isShow = true;
		lifeLabel.text = lifePrice.ToString();
		handlingLabel.text = handlingPrice.ToString();
		nitroLabel.text = nitroPrice.ToString();
		firepowerLabel.text = firepowerPrice.ToString();
		Go.killAllTweensWithTarget(trans);
		trans.localPositionTo(.2f, showPos);
	}

	public void Hide(Action<AbstractGoTween> onComplete = null) {
		isShow = false;
		Go.killAllTweensWithTarget(trans);
		var tween = trans.localPositionTo(.2f, showPos + Vector3.right * HIDE_X);
		if(onComplete != null) {
			tween.setOnCompleteHandler(onComplete);
		}
	}
}
