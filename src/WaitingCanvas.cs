/*
 * Drifts the object in local X and Y along two curves while keeping Z, and turns it toward the
 * main camera every frame. SpeedUp raises the drift rate, replays the SimpleSizeAnim pulse and
 * plays a clip.
 */
using UnityEngine;

public class WaitingCanvas : MonoBehaviour
{
    public AnimationCurve XCurve;
    public AnimationCurve YCurve;
    public AudioClip PracticeShotClip;

    public float MoveAmountMultiplier = 1;
    private Vector3 startLocalPos;
    private Quaternion startLocalRot;
    private float m_StartTime;

    [SerializeField]
    private AudioSource m_AudioSource;

    private void Awake()
    {
        startLocalPos = transform.localPosition;
        startLocalRot = transform.localRotation;
    }

    private float m_CurrentSpeed = 0.03f;
    private float m_InitialSpeed = 0.03f;

    private void OnEnable()
    {
        transform.localPosition = startLocalPos;
        transform.localRotation = startLocalRot;

        m_CurrentSpeed = m_InitialSpeed;
        m_StartTime = Time.time;
        Update();
    }

    private void Update()
    {
        // Sampling starts at 0.5 on enable and advances m_CurrentSpeed per second. A curve value c
        // becomes the offset (c − 0.5) × 2 × MoveAmountMultiplier, so 0.5 sits at center and 0..1
        // spans ±multiplier; at 0.03 the sample reaches 0.8 after 10 s.
        float time = (Time.time - m_StartTime) * m_CurrentSpeed + 0.5f;
        transform.localPosition = new Vector3((XCurve.Evaluate(time) - 0.5f) * 2 * MoveAmountMultiplier, (YCurve.Evaluate(time) - 0.5f) * 2 * MoveAmountMultiplier, transform.localPosition.z);

        transform.LookAt(Camera.main.transform);
    }

    public void SpeedUp()
    {
        // Each call adds 0.02 per second of drift, and the next enable resets it to the initial
        // 0.03.
        m_CurrentSpeed += 0.02f;
        GetComponent<SimpleSizeAnim>().OnEnable();
        m_AudioSource.PlayOneShot(PracticeShotClip);
    }
}
