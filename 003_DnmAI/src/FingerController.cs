/*
 * Plays a looping finger hint on its own GameObject. It pops in by shrinking from scaleTo while
 * fading in, slides to moveTo at a fixed speed, grows and fades out, and then snaps back to the
 * start after a short pause.
 */
using UnityEngine;

public class FingerController : MonoBehaviour {
	
	IOperation effect;
    public float scaleTo = 1.2f;
    public Vector3 moveTo = Vector3.zero;
    public float speed = 300f;
    
	
	// Use this for initialization
	public void Start () {
		// Stopping a running loop first keeps a repeated call from stacking two loops on the same
		// object.
		if (effect != null && effect.IsRunning)
			effect.Stop();
		
		float duration = 0.2f;
		SequenceOperation seq = new SequenceOperation();

        GameObject go = this.gameObject;
		ScaleOperation so = new ScaleOperation(go, duration);
        so.FromValue = new Vector3(scaleTo, scaleTo, 1f);
        so.ToValue = Vector3.one;
		so.Method = UITweener.Method.EaseIn;
		
		AlphaOperation ao = new AlphaOperation(go, duration);
        ao.FromValue = 0f; 
        ao.ToValue = 1f;
		ao.Method = UITweener.Method.EaseIn;

		seq.Add(new ParallelOperation(new IOperation[] {so, ao}));

        Vector3 startPos = this.transform.localPosition;
		// The slide time scales with distance, so a point 300 units away at speed 300 takes 1
		// second.
		float dur = Vector3.Distance(startPos, moveTo) / speed;
		PositonOperation po = new PositonOperation(go, dur);
		po.Delay = 0.1f;
		po.FromValue = startPos;
		po.ToValue = moveTo;
		po.Method = UITweener.Method.EaseOut;
		seq.Add(po);
        
		
		so = new ScaleOperation(go, duration);
        so.FromValue = Vector3.one;
        so.ToValue = new Vector3(scaleTo, scaleTo, 1f);
		so.Method = UITweener.Method.EaseOut;
		
		ao = new AlphaOperation(go, duration);
		ao.ToValue = 0f;
		ao.Method = UITweener.Method.EaseOut;
		
		seq.Add(new ParallelOperation(new IOperation[] {so, ao}));

        // This almost instant move resets the position for the next pass of the loop.
        po = new PositonOperation(go, 0.01f);
        po.Delay = 0.3f;
        po.ToValue = startPos;
        seq.Add(po);


        effect = new LoopOperation(seq);
		effect.Execute(null);
	}
}
