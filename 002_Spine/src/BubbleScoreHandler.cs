/*
 * Shows a floating text popup that rises and fades, then returns itself to the pool. SetData
 * writes the message and starts DoDataExchange, which resets colour and scale and runs a
 * 0.6-second HOTween sequence. The object grows to 1.2x, settles to 1x, and then rises half a unit
 * while the text fades. When the sequence completes, the object goes back through BMPool.Abandon.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class BubbleScoreHandler : BMRecycler
{
    public tk2dTextMesh text;
    
    public void SetData(string message)
    {
        this.text.text = message;
        // Commit applies the new text to the tk2d mesh.
        this.text.Commit();
        DoDataExchange();
    }
    

    public void DoDataExchange()
    {

        // The fade below ends at alpha 0, so the colour is reset to opaque before each run.
        this.text.color = Color.white;

        this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate()
        {
                                                                                                // Unity's overloaded == treats a destroyed object as
                                                                                                // null, so this skips pooling an object destroyed
                                                                                                // before the sequence ends.
                                                                                                Debugger.Assert(this != null, "BubbleScoreHandler  == null");
            if (this != null)
            {
                BMPool.Abandon(this.gameObject);
            }
        }));

        seq.Insert(0f,
                   HOTween.To(this.gameObject.transform, 0.15f,
                              new TweenParms().Prop("localScale", Vector3.one * 1.2f)
                                              .Ease(EaseType.EaseOutBack)));
        seq.Insert(0.15f,
                   HOTween.To(this.gameObject.transform, 0.15f,
                              new TweenParms().Prop("localScale", Vector3.one)));
        seq.Insert(0.3f,
            HOTween.To(this.gameObject.transform, 0.3f,
                new TweenParms().Prop("position", this.gameObject.transform.position + Vector3.up * 0.5f)));
        seq.Insert(0.3f,
            HOTween.To(this.text, 0.3f,
                new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));

        seq.Play();
    }
}
