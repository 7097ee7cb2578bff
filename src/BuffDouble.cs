/*
 * Runs a timed double buff whose state and remaining seconds persist in PlayerPrefs under keys
 * prefixed by buffName. On Start it subtracts the time spent offline from a running buff and then
 * installs per-frame UniRx watchers. These resume the countdown through SendMessage and, while the
 * buff is inactive, cycle a light pulse on lightImage. The ShowWatchVideo methods open a panel,
 * and the WatchVideoSuccess handlers switch the buff on and restart the one-second CountDown
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class BuffDouble : MonoBehaviour
{
	/// <summary>
	/// One-shot trigger: once it is true while the state is 1, the second watcher in Start clears
	/// it and sends the success message.
	/// </summary>
	public bool flag;
	/// <summary>
	/// Prefixes the "state" and "second" keys and completes the SendMessage name, so it must match
	/// a handler suffix exactly, such as "coin".
	/// </summary>
	public string buffName;
	public Image lightImage;
	public Text textTime;

	private Tween t;

	/// <summary>
	/// Blocks the third watcher from restarting IPlayLight until a cycle or countdown clears it.
	/// </summary>
	public bool isPlay;

	public DateTime dstTime;

	// Use this for initialization
	void Start()
	{	
		Observable.EveryUpdate()
			.First(_ => PlayerPrefs.GetInt(buffName + "state", 0) == 1 && flag == false)
			.Subscribe(_ => 
			{
			}).AddTo (this);
		if (PlayerPrefs.GetInt(buffName + "state", 0) == 1 && flag == false)
		{
			string time = PlayerPrefs.GetString("offline", "");
			if(time != ""){
				DateTime offlineTime = DateTimeUtil.GetTime(time);
				DateTime now = DateTime.Now;
				TimeSpan offlineSpan = now - offlineTime;
				// Cleared once more seconds were offline than remain; otherwise the remainder is
				// reduced, e.g. 600 left and 200 offline leaves 400.
				if(offlineSpan.TotalSeconds> PlayerPrefs.GetInt(buffName + "second", 0))
				{
				flag = false;
				PlayerPrefs.SetInt(buffName + "state", 0);
				PlayerPrefs.SetInt(buffName + "second", 0);
					
				}
				else
				{
					// The countdown resumes on a later frame, when the second watcher consumes
					// this flag.
					flag = true;
					PlayerPrefs.SetInt(buffName + "second", (int)(PlayerPrefs.GetInt(buffName + "second", 0) - offlineSpan.TotalSeconds));			
				}
			}
				
		}
		Observable.EveryUpdate()
		    .Where(_ => flag == true && PlayerPrefs.GetInt(buffName + "state", 0) == 1)
		    .Subscribe(_ =>
		    {
				flag = false;
				t.Pause();
				t.Kill();
				Color32 _color = Color.white;
				_color.a = 0;
				lightImage.color = _color;
				SendMessage("WatchVideoSuccessFor" + buffName);
		    }).AddTo(this);

		// Restarts the light cycle whenever the buff is inactive and no cycle is pending.
		Observable.EveryUpdate()
			.Where(_ => PlayerPrefs.GetInt(buffName + "state", 0) == 0 && !isPlay)
			.Subscribe(_ =>
			{
				isPlay = true;
				StopPlay();
				StartCoroutine("IPlayLight");
			}).AddTo(this);
	}
	
	public void StopPlay()
	{
		StopCoroutine("IPlayLight");
		this.lightImage.DOColor(new Color32(255, 255, 255, 0), 1);
	}

	IEnumerator IPlayLight()
	{	
		while(true)
		{
			yield return new WaitForSecondsRealtime(30);
			// Twelve one-second yoyo loops last about twelve seconds, matching the wait below.
			t = this.lightImage.DOColor(new Color32(255, 255, 255, 255), 1).SetEase(Ease.Linear).SetLoops(12, LoopType.Yoyo);
			yield return new WaitForSecondsRealtime(12);
			this.lightImage.DOColor(new Color32(255, 255, 255, 0), 1);
			// Clearing isPlay makes the third watcher restart this coroutine, so every cycle
			// starts with the 30-second wait.
			isPlay = false;
		}
	}

	IEnumerator CountDown()
	{
		int timer = PlayerPrefs.GetInt(buffName + "second", 0);
		bool flag = timer > 0;
		
		while (flag)
		{
			timer = PlayerPrefs.GetInt(buffName + "second", 0);
			timer -= 1;

			// Shows the stored value before it is decremented: stored 3 shows 3 and saves 2, while
			// stored 1 gives 0, shows zeros and ends the buff.
			textTime.text = DateTimeUtil.ParseTimeSeconds(PlayerPrefs.GetInt(buffName + "second", 0), 0);

			if (timer <= 0)
			{
				textTime.text = "00:00:00";

				PlayerPrefs.SetInt(buffName + "state", 0);
				isPlay = false;
				StopCoroutine("CountDown");
			}
			PlayerPrefs.SetInt(buffName + "second", timer);
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Setting flag lets the second watcher restart the countdown once the state is 1. The
	/// parameter t hides the tween field.
	/// </summary>
	public void ShowWatchVideoForCoin(Transform t)
	{
		SoundManager.Instance.PlaySound(17);
		flag = true;
		Sequence _seq = DOTween.Sequence();
		_seq.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
		_seq.AppendCallback(() => {
			GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowBuffDoublecoin();
		});
		
		
	}

	public void ShowWatchVideoForProfit(Transform t)
	{
		SoundManager.Instance.PlaySound(17);
		flag = true;
		Sequence _seq = DOTween.Sequence();
		_seq.Append(t.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
		_seq.AppendCallback(() => {
			GameManager.Instance.uiCanvas.GetComponent<UICanvas>().ShowBuffDoubleprofit();
		});
	}


	public void WatchVideoSuccessForcoin()
	{	
		PlayerPrefs.SetInt(buffName + "state", 1);

		StopCoroutine("IPlayLight");
		StopCoroutine("CountDown");
		// Stopping first keeps a single CountDown running.
		StartCoroutine("CountDown");
	}

	public void WatchVideoSuccessForprofit()
	{
		PlayerPrefs.SetInt(buffName + "state", 1);

		StopCoroutine("IPlayLight");
		StopCoroutine("CountDown");
		StartCoroutine("CountDown");
	}
}
