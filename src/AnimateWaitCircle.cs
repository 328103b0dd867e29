/*
 * Steps the renderer's main texture through the frame array, one frame per elapsed waitInterval
 * seconds, wrapping to frame 0 after the last. Reset rewinds the frame, the timer and the flag.
 */
using UnityEngine;

public class AnimateWaitCircle : MonoBehaviour
{
    public Texture2D[] waitCircleAnim;
    public bool oneCycleDone = false;
    private int curFrame;
    private Renderer renderer;
    private float curTime;
    private float waitInterval = 1;

    // Use this for initialization
    void Start()
    {
        // With no frames or no renderer the component destroys itself, so Update never indexes an
        // empty array or a null renderer.
        if (waitCircleAnim.Length < 1)
        {
            Debug.LogError("Fatal Error: No animation frames for wait circle animation!");
            Destroy(this);
            return;
        }
        this.renderer = (Renderer)this.gameObject.GetComponent(typeof(Renderer));
        if (this.renderer == null)
        {
            Debug.LogError("Fatal Error: Can't find renderer for game object " + this.gameObject.name + "!");
            Destroy(this);
            return;
        }

        this.curFrame = 0;
        this.renderer.material.mainTexture = waitCircleAnim[this.curFrame];
    }

    // Update is called once per frame
    void Update()
    {
        this.curTime += Time.deltaTime;

        // The timer goes back to zero instead of dropping by the interval, so leftover time is
        // lost. At 0.6 s per frame, a step happens every 1.2 s.
        if (this.curTime > this.waitInterval)
        {
            this.curFrame++;
            this.curFrame = this.curFrame % waitCircleAnim.Length;

            // With four frames this is true on the second step. With one or two frames the modulo
            // keeps the index below 2, so the flag stays false.
            if (this.curFrame >= 2 && this.oneCycleDone == false)
            {
                this.oneCycleDone = true;
            }
            this.renderer.material.mainTexture = waitCircleAnim[this.curFrame];
            curTime = 0;
        }
    }

    public void Reset() {
        this.curFrame = 0;
        this.waitInterval = 1;
        this.curTime = 0;
        oneCycleDone = false;
        if (this.renderer != null)
        {
            this.renderer.material.mainTexture = waitCircleAnim[this.curFrame];
        }
    }

}
