/*
 * Plays the wolf-down sound and throws the object off along a path over one second, then pools it.
 * In parallel, it follows a linear three-point path, spins two full turns, and grows to 1.5x
 * before shrinking to zero. The sequence's completion callback returns the object through
 * BMPool.Abandon.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using PriveLio.Diagnostics;

public class KillWolfHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }

    public void Play()
    {
        BMSoundHelper.Play("5_mission wolf down",false);
        Vector3[] path = new Vector3[3];
        path[0] = this.transform.position;
        // Path points are offsets from the start. The object dips 2 left and 1 down, then ends 5
        // left and 2 up.
        path[1] = this.transform.position + (Vector3.left * 2) + (Vector3.down * 1);
        path[2] = this.transform.position + (Vector3.left * 5) + (Vector3.up * 2);

        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate()
                {     
                    Debugger.Assert(this != null, "KillWolfHandler  == null");
                    if(this!=null)
                    { 
                        BMPool.Abandon(gameObject);
                    }              
                }));

        float time = 1f;
        seq.Insert(0f,HOTween.To(this.gameObject.transform, time/2f, new TweenParms().Prop("localScale",Vector3.one * 1.5f)));
        // Scaling splits the one-second time in half: 0.5 s to grow to 1.5x, then 0.5 s to shrink
        // to zero.
        seq.Insert(time/2f,HOTween.To(this.gameObject.transform, time/2f, new TweenParms().Prop("localScale", Vector3.zero)));

        TweenParms parms = new TweenParms()
            .Prop("position", new PlugVector3Path(path, PathType.Linear))
            .Ease(EaseType.EaseInSine)
            .OnComplete(
            delegate()
                {
                });
        // The path, scale and rotation tweens all start at 0 and last the full second, so they
        // play together.
        seq.Insert(0f, HOTween.To(this.transform, time, parms));
        // -720 degrees about z is two turns; Beyond360 lets the rotation exceed a single turn
        // instead of taking the shortest path.
        seq.Insert(0f, HOTween.To(this.gameObject.transform, time, 
              new TweenParms().Prop("localRotation", 
                                    new PlugQuaternion(new Vector3(0,0,-720), EaseType.Linear, true).Beyond360()            
               )));


        seq.Play();
    }
}
