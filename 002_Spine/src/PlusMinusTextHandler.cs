/*
 * Pops a plus or minus sprite and pools it. SetData maps BubbleType to a sprite, then
 * DoDataExchange runs a 0.6-second HOTween sequence that pops, rises and fades the object. On
 * completion, the object goes back through BMPool.Abandon.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Diagnostics;

public class PlusMinusTextHandler : BMRecycler
{
	public tk2dSprite sprite;
	
	public void SetData(BubbleType type)
	{
		switch(type)
		{
			case BubbleType.Minus1:  this.sprite.spriteName = "bbl_minus1"; break;
			case BubbleType.Minus2:  this.sprite.spriteName = "bbl_minus2"; break;
			case BubbleType.Plus1 :  this.sprite.spriteName = "bbl_plus1"; break;
			// Any type other than Minus1, Minus2 or Plus1 shows bbl_plus2.
			default :  this.sprite.spriteName = "bbl_plus2"; break;
		}
		DoDataExchange();
	}

    public void DoDataExchange()
    {
		// The fade below ends at alpha 0, so the colour is reset to opaque before each run.
		this.sprite.color = Color.white;

        this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate()
        {
            Debugger.Assert(this != null, "PlusMinusHandler  == null");
            if (this != null)
            {
                BMPool.Abandon(gameObject);
            }
        }));

        // From 0 to 0.15 s, the scale grows from 0.5 to 1.2 with an overshoot ease. From 0.15 to
        // 0.3 s, it settles to 1.
        seq.Insert(0f,
                   HOTween.To(this.gameObject.transform, 0.15f,
                              new TweenParms().Prop("localScale", Vector3.one * 1.2f)
                                              .Ease(EaseType.EaseOutBack)));
        seq.Insert(0.15f,
                   HOTween.To(this.gameObject.transform, 0.15f,
                              new TweenParms().Prop("localScale", Vector3.one)));
        // From 0.3 to 0.6 s, the object rises 0.5 units from where it was when the sequence was
        // built, while the sprite fades out.
        seq.Insert(0.3f,
            HOTween.To(this.gameObject.transform, 0.3f,
                new TweenParms().Prop("position", this.gameObject.transform.position + Vector3.up * 0.5f)));
        seq.Insert(0.3f,
            HOTween.To(this.sprite, 0.3f,
                new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));

        seq.Play();
}

}
