/*
 * Runs a balloon through idle, popping, floating-up and gone states, advancing one step per frame
 * in Update. A trigger contact only sets a flag, and the next Update acts on it by playing a pop
 * sound, starting the sprite animation and moving to popping. When the animation reports done, a
 * float sound plays and FloatUp then raises the balloon each frame with growing speed until it
 * passes a height limit.
 */
using UnityEngine;

using Ixrito.Core;
using Ixrito.Graphics.SpriteAnimation;

namespace SkyWriter
{
    public class Balloon : MonoBehaviour 
    {
	    private enum STATE
	    {
	        IDLE,
	        POPPING,
	        FLOATING_UP,
	        GONE
	    }
	    private STATE _state = STATE.IDLE;

        [SerializeField]
        SimpleAnimation _animation;

        private bool _pop = false;
	
	    private float _floatSpeed = 5.0f;
	    private float _maxFloatSpeed = 10.0f;
	    private float _floatAccel = 5.0f;
	    private float _maxY = 10.0f;

	    void Update()
	    {
	        switch(_state)
	        {
	            case STATE.IDLE:
	            {
	                if (_pop)
	                {
	                    switch (Random.Range(0, 2))
	                    {
	                        case 0:
	                            SoundManager.PlaySound(GameSounds.BalloonPop1);
	                            break;
	                        case 1:
	                            SoundManager.PlaySound(GameSounds.BalloonPop1);
	                            break;
	                    }


	                    // _pop is only read in IDLE, so contacts after this point have no effect.
	                    _pop = false;
	                    _animation.Go();
	                    _state = STATE.POPPING;
	                }
	            }
	            break;
	        
	            case STATE.POPPING:
	            {
	                if (_animation.IsDone())
	                {
	                    SoundManager.PlaySound(GameSounds.BalloonFloat);
	                    _state = STATE.FLOATING_UP;
	                }
	            }
	            break;
	            
	            case STATE.FLOATING_UP:
	            {
	                if (FloatUp())
	                    _state = STATE.GONE;
	            }
	            break;
	        }
	    }
	    
	    bool FloatUp()
	    {
	        bool ret = false;

	        Vector3 pos;
		    float dt;

		    // A frame of a second or longer moves nothing, so a long hitch cannot jump the
		    // balloon. For example, at dt 0.1 the speed goes from 5 to 5.5 and y rises by 0.55.
		    dt = Time.deltaTime;
		    if (dt < 1.0f)
		    {
		        _floatSpeed+=dt*_floatAccel;
		        if (_floatSpeed > _maxFloatSpeed)
                    _floatSpeed = _maxFloatSpeed;
		            
		        pos = transform.position;
		        pos.y+=dt*_floatSpeed;
		        
		        transform.position = pos;
		        
		        // Once y passes _maxY (10), Update moves to GONE, which no case handles, so the
		        // balloon stops moving.
		        if (pos.y > _maxY)
		            ret = true;
		    }
		    
		    return ret;
	    }
	    
	    void  OnTriggerEnter(Collider other)
	    {
	        _pop = true;
	    }

    }
}
