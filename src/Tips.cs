/*
 * Tutorial hand animation. Each Show method activates a child group and slides its Hand from x -70
 * to x 70 over 0.6 s. It passes itself as the completion callback, so the swipe repeats until Hide
 * kills the tweens.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tips : BasePopupUI {
    /// <summary>
    /// Set by ShowCartoon and cleared by Hide.
    /// </summary>
    static public bool IsShow = false;

    private readonly List<Transform> hands = new List<Transform>();

    public void ShowLeft (AbstractGoTween c = null) {
        ShowCartoon(transform.Find("Left"), ShowLeft);
    }

    public void ShowRight (AbstractGoTween c = null) {
        ShowCartoon(transform.Find("Right"), ShowRight);
    }

    public void ShowTwo() {
        ShowTwoLeft(null);
        ShowTwoRight(null);
    }

    public void ShowTwoLeft(AbstractGoTween c = null) {
        ShowCartoon(transform.Find("Three/Left"), ShowTwoLeft);
    }

    public void ShowTwoRight(AbstractGoTween c = null) {
        ShowCartoon(transform.Find("Three/Right"), ShowTwoRight);
    }
    
    private void ShowCartoon(Transform tr, System.Action<AbstractGoTween> callback) {
       
        IsShow = true;
        gameObject.active = true;
        tr.gameObject.SetActiveRecursively(true);
        Transform hand = tr.Find("Hand");
        Vector3 pos = hand.localPosition;
        pos.x = -70;
        hand.localPosition = pos;
        pos.x = 70;
        // Tweens already on the hand are killed first, so a repeated call does not stack them.
        Go.killAllTweensWithTarget(hand);
        Go.to(hand, 0.6f, new GoTweenConfig().localPosition(pos).onComplete(callback));
        // The list holds each hand once, because Hide kills tweens for every entry.
        if (!hands.Contains(hand)) {
            hands.Add(hand);
        }
    }

    public override void Hide () {
        foreach (Transform item in hands) {
            Go.killAllTweensWithTarget(item);
        }
        hands.Clear();
        
        IsShow = false;
        _RemoveSelf();
    }
}
