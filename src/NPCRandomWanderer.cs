using UnityEngine;

/// <summary>
/// Alternates walking and idling for random durations, steering back toward centerPoint when it
/// leaves wanderRadius or stands in a restricted trigger.
/// </summary>
public class NPCRandomWanderer : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Kecepatan berjalan NPC")]
    public float walkSpeed = 2f; 
    [Tooltip("Kecepatan rotasi saat berbelok")]
    public float rotationSpeed = 120f; 

    [Header("Wander Settings")]
    [Tooltip("Berapa lama NPC berjalan sebelum mencoba mengganti arah (detik)")]
    public float minWanderTime = 2f; 
    public float maxWanderTime = 5f; 
    [Tooltip("Berapa lama NPC diam sebelum berjalan lagi (detik)")]
    public float minIdleTime = 1f;
    public float maxIdleTime = 3f;

    [Tooltip("Titik pusat area jika tidak menggunakan posisi awal")]
    public Vector3 customCenterPoint; 
    [Header("Area Restriction")]
    [Tooltip("Radius maksimal NPC boleh berkeliaran dari titik awal")]
    public float wanderRadius = 10f; 
    [Tooltip("Gunakan posisi awal saat ini sebagai titik pusat area?")]
    public bool useSpawnPointAsCenter = true;
    [Header("Restricted Area")]
    [Tooltip("Layer mask untuk area yang tidak boleh dimasuki NPC (Gunakan Trigger Collider)")]
    public LayerMask restrictedAreaLayer;

    [Header("Obstacle Avoidance")]
    [Tooltip("Jarak deteksi dinding/halangan di depan")]
    public float obstacleDetectionDistance = 1.5f; 
    [Tooltip("Layer mask untuk benda yang dianggap sebagai dinding/halangan")]
    public LayerMask obstacleLayer = ~0; // Default "Everything"

    [Header("Animation (Opsional)")]
    [Tooltip("Animator untuk mengatur animasi berjalan")]
    public Animator animator; 
    [Tooltip("Nama parameter boolean di Animator untuk berjalan")]
    public string walkAnimationParameter = "isWalking";

    private bool isWalking = false;
    private float stateTimer = 0f;
    private Vector3 centerPoint;

    private void Start()
    {
        // Center is fixed once at Start; moving the NPC or customCenterPoint later does not move
        // the area.
        centerPoint = useSpawnPointAsCenter ? transform.position : customCenterPoint;
        ChangeToRandomDirection();
    }

    private void Update()
    {
        stateTimer -= Time.deltaTime;

        if (isWalking)
        {
            HandleMovement();
        }
        else
        {
            HandleIdle();
        }
    }

    private void HandleMovement()
    {
        // 1. Cek apakah di luar area atau di dalam area terlarang (menggunakan X dan Z)
        if (IsOutOfBounds() || IsInsideRestrictedArea())
        {
            SyncAnimation(true);
            RotateTowardsCenter();
            return;
        }

        // 2. Deteksi rintangan dengan Raycast
        if (DetectObstacle())
        {
            HandleObstacleHit();
            return; // Prevent continuous rotation before the stateTimer finishes
        }
        
        // Jika aman, sinkronkan animasi dan bergerak maju
        SyncAnimation(true);
        transform.Translate(Vector3.forward * walkSpeed * Time.deltaTime);

        if (stateTimer <= 0f)
        {
            SetIdle();
        }
    }

    private void HandleObstacleHit()
    {
        // Going idle on a hit gives a pause before the next walk, and the 90 degree turn makes the
        // next ray point elsewhere.
        SetIdle();
        // Randomize rotation left or right by 90 degrees
        float rotDir = Random.value > 0.5f ? 1f : -1f;
        transform.Rotate(Vector3.up, rotDir * 90f);
    }

    private void HandleIdle()
    {
        SyncAnimation(false);

        if (stateTimer <= 0f)
        {
            StartWalking();
        }
    }

    private bool IsOutOfBounds()
    {
        // Jarak dihitung di bidang XZ saja, sehingga posisi Y tidak ikut dalam kalkulasi.
        Vector3 currentPos = new Vector3(transform.position.x, 0f, transform.position.z);
        Vector3 centerFlat = new Vector3(centerPoint.x, 0f, centerPoint.z);
        // Example: center (0,0,0), NPC at (8,3,6) is 10 away on XZ, which is not over a radius of
        // 10.
        return Vector3.Distance(currentPos, centerFlat) > wanderRadius;
    }

    private void RotateTowardsCenter()
    {
        Vector3 directionToCenter = (centerPoint - transform.position).normalized;
        // y is zeroed after normalizing, so on slopes the vector is a little shorter; LookRotation
        // only needs the direction.
        directionToCenter.y = 0; // Pastikan hanya berputar di bidang horizontal
        
        if (directionToCenter != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(directionToCenter, Vector3.up);
            // Rotasi yang lebih halus untuk kembali ke area saat berdiri di batas
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotationSpeed * 0.1f * Time.deltaTime);
        }
        // Tetap perbolehkan maju sedikit agar bisa keluar dari batas secara alami
        transform.Translate(Vector3.forward * walkSpeed * Time.deltaTime);
    }

    private bool DetectObstacle()
    {
        bool hitForward = Physics.Raycast(transform.position + Vector3.up * 0.5f, transform.forward, obstacleDetectionDistance, obstacleLayer);
        // Side rays point about 27 degrees off forward and reach 80% as far, catching corners the
        // center ray misses.
        bool hitLeft = Physics.Raycast(transform.position + Vector3.up * 0.5f, transform.forward - transform.right * 0.5f, obstacleDetectionDistance * 0.8f, obstacleLayer);
        bool hitRight = Physics.Raycast(transform.position + Vector3.up * 0.5f, transform.forward + transform.right * 0.5f, obstacleDetectionDistance * 0.8f, obstacleLayer);
        
        // Deteksi juga Restricted Area Layer lewat Raycast agar perubahan arah terjadi di depan tembok pembatas Trigger
        bool hitRestricted = false;
        if (restrictedAreaLayer != 0)
        {
            // Triggers are ignored by default, so Collide is needed for restricted zones to stop
            // the NPC in front of them.
            hitRestricted = Physics.Raycast(transform.position + Vector3.up * 0.5f, transform.forward, obstacleDetectionDistance, restrictedAreaLayer, QueryTriggerInteraction.Collide);
        }

        return hitForward || hitLeft || hitRight || hitRestricted;
    }

    private bool IsInsideRestrictedArea()
    {
        // A zero mask means no restricted areas are configured, skipping the physics query.
        if (restrictedAreaLayer == 0) return false;
        
        // OverlapSphere dengan QueryTriggerInteraction.Collide sangat penting agar NPC bisa
        // mendeteksi area yang Collider-nya diatur sebagai IsTrigger
        Collider[] overlaps = Physics.OverlapSphere(transform.position + Vector3.up * 0.5f, 0.1f, restrictedAreaLayer, QueryTriggerInteraction.Collide);
        return overlaps.Length > 0;
    }

    private void RotateAwayFromObstacle()
    {
        // Rotasi ke arah acak (kiri atau kanan)
        float rotDir = Random.value > 0.5f ? 1f : -1f;
        transform.Rotate(Vector3.up, rotDir * rotationSpeed * Time.deltaTime);
        stateTimer = Random.Range(minWanderTime, maxWanderTime);
    }

    private void ChangeToRandomDirection()
    {
        float randomY = Random.Range(0f, 360f);
        transform.rotation = Quaternion.Euler(0f, randomY, 0f);
        StartWalking();
    }

    private void StartWalking()
    {
        isWalking = true;
        // Each walk gets a fresh random length, plus a random up-to-45 degree turn below.
        stateTimer = Random.Range(minWanderTime, maxWanderTime);
        // Sedikit variasi sudut belok acak di awal saat mulai berjalan
        float subtleTurn = Random.Range(-45f, 45f);
        transform.Rotate(Vector3.up, subtleTurn);
        
        SyncAnimation(true);
    }

    private void SetIdle()
    {
        isWalking = false;
        stateTimer = Random.Range(minIdleTime, maxIdleTime);
        
        // Langsung sync false saat memulai istirahat
        SyncAnimation(false);
    }

    private void SyncAnimation(bool walking)
    {
        // Update parameter hanya jika nilainya berubah
        if (animator != null && animator.GetBool(walkAnimationParameter) != walking)
        {
            animator.SetBool(walkAnimationParameter, walking);
        }
    }

    // Visualisasi Area Random Walk di Editor
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // At edit time centerPoint is not set yet, so the spawn position is drawn instead.
        Vector3 drawCenter = Application.isPlaying ? centerPoint : transform.position;
        Gizmos.DrawWireSphere(drawCenter, wanderRadius);

        // Visualisasi Raycast di Editor
        Gizmos.color = Color.red;
        Vector3 rayStart = transform.position + Vector3.up * 0.5f;
        Gizmos.DrawRay(rayStart, transform.forward * obstacleDetectionDistance);
        Gizmos.DrawRay(rayStart, (transform.forward - transform.right * 0.5f).normalized * obstacleDetectionDistance * 0.8f);
        Gizmos.DrawRay(rayStart, (transform.forward + transform.right * 0.5f).normalized * obstacleDetectionDistance * 0.8f);
    }
}
