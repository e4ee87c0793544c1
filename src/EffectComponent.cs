/*
 * Plays the particle systems in _particles one after another: Start shows the first, and Update
 * switches to the next once the current one and its children stop being alive. After the last one,
 * or whenever the callback from SetEndCheckCallBack returns true, EndParticle destroys the object
 * only if _endIsDestroy is set.
 */
using UnityEngine;

public class EffectComponent : MonoBehaviour
{
    public delegate bool ForceEndCallback();

    [Header("Objcts")]
    [SerializeField] private ParticleSystem[] _particles;

    [Header("Config")]
    [SerializeField] private bool _endIsDestroy;

    [Header("Data")]
    [SerializeField] private int _nowIndex = 0;

    ForceEndCallback _CheckEnd;


    private void Start()
    {
        if (_particles.Length == 0)
            return;

        _nowIndex = 0;
        _particles[0].gameObject.SetActive(true);
    }

    private void Update()
    {
        if(_CheckEnd != null)
        {
            // Polled every frame; when _endIsDestroy is false a true result does nothing, and the
            // callback keeps being asked.
            if(_CheckEnd())
            {
                EndParticle();
            }
        }

        if (_particles.Length <= _nowIndex)
            return;

        if(!_particles[_nowIndex].IsAlive())
        {
            SetNextParticle();
        }
    }

    public void SetEndCheckCallBack(ForceEndCallback callBack)
    {
        _CheckEnd = callBack;
    }

    public void SetNextParticle()
    {
        _particles[_nowIndex].gameObject.SetActive(false);

        _nowIndex++;

        if(_nowIndex >= _particles.Length)
        {
            EndParticle();
        }
        else
        {
            _particles[_nowIndex].gameObject.SetActive(true);
        }
    }

    public void EndParticle()
    {
        if (_endIsDestroy)
        {
            Destroy(gameObject);
        }
    }

    public bool endIsDestroy
    {
        set { _endIsDestroy = value; }
    }
}
