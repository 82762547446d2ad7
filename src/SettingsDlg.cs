/*
 * Runs the settings popup, with music and sound volume bars and a choice between tilt and touch
 * controls. Show builds the helper objects the first time it is used, then loads the saved volumes
 * and control mode. While the popup is open, a click outside its box collider closes it.
 * RemoveSelf saves the sound settings and turns off Update until the next Show.
 */
using UnityEngine;

public class SettingsDlg : ConfirmDlg {
	
	SoundBar musicBar;
	SoundBar soundBar;
	
	SelectIcon tilt;
	SelectIcon touch;
	
	BoxCollider cl;
	
	bool isShow;
	
	void Start() {
		cl = GetComponent<BoxCollider>();
	}
	
	void Update() {		
		if(isShow && Input.GetMouseButtonDown(0)) {
			// The mouse ray is tested against the dialog's collider bounds, and any click that
			// misses closes the dialog.
			if(cl.bounds.IntersectRay(UICamera.mainCamera.ScreenPointToRay(Input.mousePosition)) == false) {
				Hide();
			}
		}
	}
	
	public override void Show () {
		base.Show();
		if(musicBar == null) {
			var trans = transform.Find("Content");
			musicBar = new SoundBar("music", trans.Find("Music"));
			soundBar = new SoundBar("sound", trans.Find("Sound"));
			
			tilt = new SelectIcon(trans.Find("Tilt"));
			touch = new SelectIcon(trans.Find("Touch"));
		}
		
		musicBar.SetVolume(LocalDB.GetVolume("music"));
		soundBar.SetVolume(LocalDB.GetVolume("sound"));
		
		isShow = true;
		enabled = true;
		// The control choice is a pair of radio icons: setting useGravity selects Tilt and
		// deselects Touch.
		useGravity = LocalDB.useGravity;
	}
	
	public override void Hide() {
		// Hide runs only while the dialog is open, so repeated calls do nothing.
		if(!isShow) {
			return;
		}
		
		base.Hide ();
	}
	
	public override void RemoveSelf ()
	{
		base.RemoveSelf ();
		SoundManager.Save();
		isShow = false;
		
		enabled = false;
	}
	
	bool useGravity {
		set {
			tilt.Select = value;
			touch.Select = !value;
		}
	}
	
	void OnClick() {
		GameObject go = UICamera.lastHit.collider.gameObject;
		switch (go.name)
		{
			case "Tilt":
				bool b = true;
				LocalDB.useGravity = b;
				this.useGravity = b;
				break;
			
			case "Touch":				
				b = false;
				LocalDB.useGravity = b;
				this.useGravity = b;
				break;
			
			case "Music":
				
				// A click on the icon toggles between silent and half volume. A value of 0.7
				// becomes 0, and 0 becomes 0.5.
				musicBar.SetVolume(LocalDB.GetVolume("music") > 0 ? 0f : 0.5f);
				break;
			
			case "Sound":
				soundBar.SetVolume(LocalDB.GetVolume("sound") > 0 ? 0f : 0.5f);
				break;
				
		}
			
	}
	
	public void OnMusicChange() {
		musicBar.OnSliderChange();
	}
	
	public void OnSoundChange() {
		soundBar.OnSliderChange();
	}
}

class SoundBar
{
	string channel;
	UISlider bar;
	UISpriteAnimation sign;
	float oldValue = -1;
	
	public SoundBar(string channel, Transform trans) 
	{
		this.channel = channel;
		bar = trans.Find("bar").GetComponent<UISlider>();
		sign = trans.Find("sign").GetComponent<UISpriteAnimation>();
	}
	
	public void SetVolume(float value)
	{
		bar.sliderValue = value;
		oldValue = value;
		updateSign(value);
		SoundManager.SetVolume(channel, value);
	}
	
	public void OnSliderChange()
	{
		float value = UISlider.current.value;
		
		Debug.Log(value);

		// If the slider reports the value last applied, nothing changes.
		if (Mathf.Approximately(oldValue, value)) return;
			
		value = value < 0 ? 0 : value;
		oldValue = value;
		SoundManager.SetVolume(channel, value);
		updateSign(value);
	}
	
	void updateSign(float value) {
		// Frame 1 of the sign shows zero volume, and frame 0 shows any other level.
		if(Mathf.Approximately(value, 0)) {
			sign.gotoAndStop(1);
		} else {
			sign.gotoAndStop(0);
		}
	}
}

class SelectIcon
{
	Transform trans;
	GameObject on, off;
	
	public SelectIcon(Transform trans) {
		this.trans = trans;
		on = trans.Find("On").gameObject;
		off = trans.Find("Off").gameObject;
	}
	
	public bool Select {
		set {
			on.active = value;
			off.active = !value;
			// The selected icon is drawn at 1.1 times normal size.
			trans.localScale = value ? Vector3.one * 1.1f : Vector3.one;
		}
	}
}
