/*
 * Garbage the player picks up near a bin and throws at a target, scored by distance and angle.
 * enterTrigger hides the world object, shows the held copy and sets canThrow. FixedUpdate then
 * keeps that copy above the player, and once the player's DefaultPlayer reports isAttacking it
 * picks a destination by distance and starts the Shooting flight. Entering the target trigger
 * rolls the winAnim or looseAnim timeline, while collisions bounce the piece off stands and start
 * LastChance, which fades it out and schedules a respawn through the parent's DelayedEvent. The
 * static activeGarbage flag is shared by every instance, so only one piece is held at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public sealed class SnokkoGarbage : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances: true while some piece is held, so enterTrigger on another piece is
    /// ignored until the throw or the fade-out clears it.
    /// </summary>
    static private bool activeGarbage = false;
    //Переменные игрового объекта
    private Transform target;
    private Transform looseVisual;
    /// <summary>
    /// Empty helper object created in Start and moved around to serve as the flight destination
    /// when a throw does not aim straight at the target.
    /// </summary>
    private Transform defaultTransform;

    //Переменные корутин
    public float respawnTime;//Время респавна мусора
    public float velocity;//Физическая скорость мусора

    //Переменные для которых нужны иные объекты
    private List<Collider> basketballStand = new List<Collider>();//Список коллайдеров стоек
    public GameObject show;//Трансформ точки самого мусора в руках игрока
    public TimelinePlayer winAnim;
    public TimelinePlayer looseAnim;

    //Триггер игрока
    public SphereCollider playerTrigger;

    //Переменные логические
    private int counter = 0;
    private Vector3 startPosition;//Начальная точка мусора
    /// <summary>
    /// Player position at the last throw aimed at the target or the midpoint; scoring and
    /// LastChance measure distance from it.
    /// </summary>
    private Vector3 playerPosition;//Точка триггера игрока
    private bool canThrow = false;//Активация функции броска по кнопке
    private bool isActive = false;//Является ли ласт шанс активным
    
    private Player currentPlayer;

    //Переменные компонентов игрового объекта мусора
    private new Rigidbody rigidbody;
    private MeshRenderer mesh;
    private MeshCollider col;

    //Переменные корутин для остановки и переключения между разными корутинами
    private new Coroutine shooting;
    private Coroutine fading;
    private Coroutine fadingOut;

    /// <summary>
    /// Reads SnokkoMobil.data, which that class sets in Awake; Unity runs Awake before any Start
    /// for objects active when the scene loads.
    /// </summary>
    private void Start()
    {
        //Создание дефолт трансформа для точек улетания мусора, отличных от цели
        defaultTransform = new GameObject().GetComponent<Transform>();

        playerPosition = Vector3.zero;

        // Respawn point, reused by GarbageRespawn.
        startPosition = transform.position;

        //Присвоение компонентов игрового объекта мусора в переменные
        rigidbody = transform.gameObject.GetComponent<Rigidbody>();
        mesh = transform.gameObject.GetComponentInChildren<MeshRenderer>();
        col = transform.gameObject.GetComponent<MeshCollider>();

        target = SnokkoMobil.data.target;
        basketballStand = SnokkoMobil.data.colliders;
        looseVisual = SnokkoMobil.data.animationTransform;
        winAnim.timelineAnimation = SnokkoMobil.data.win;
        looseAnim.timelineAnimation = SnokkoMobil.data.loose;
    }

    //Логика попадания мусора в цель
    private void OnTriggerEnter(Collider other)
    {
        // Only the target's trigger scores; other triggers are ignored.
        if (other.gameObject != target.gameObject)
        {
            return;
        }

        // Stops the flight, fades and LastChance so none of them can move or hide the garbage
        // while the timeline plays.
        StopAllCoroutines();

        float distance = Vector3.Distance(playerPosition, target.transform.position);
        // Horizontal angle between the target's forward axis and the direction from the target to
        // the thrower, with the thrower's height replaced by the target's.
        float angle = Vector3.Angle(new Vector3(playerPosition.x, target.transform.position.y, playerPosition.z) - target.transform.position, target.transform.forward);
        // Worked example: thrown from 20 units at 30 degrees gives distanceUpdate 100 - 40 = 60,
        // insideTarget 100 - 3^2 = 91 and endPoint 60 * 91 / 100 = 54.6, so rolls 0 to 54 win,
        // about 55 of 101 outcomes. At 50 units or more distanceUpdate is 0 or below.
        float distanceUpdate = 100 - (distance * 2);
        float insideTarget = 100 - Mathf.Pow(angle / 10, 2);
        // Angles over 90 degrees, behind the target, never score; at exactly 90 the factor is
        // still 100 - 81 = 19.
        if (angle > 90)
        {
            insideTarget = 0;
        }

        float endPoint = distanceUpdate * insideTarget / 100;
        // The integer Range excludes its upper bound, so the roll is 0 to 100 inclusive.
        int randomPlace = UnityEngine.Random.Range(0, 101);

        // Visible but without collider or gravity, then parented to looseVisual at zero local pose
        // so the timeline can animate it.
        Garbage(true, false, false);
        
        transform.parent = looseVisual;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        
        //Проигрыш анимации удачного броска
        if (endPoint >= randomPlace)
        {
            winAnim.StartTimeline();
            return;
        }

        //Проигрыш анимации неудачного броска
        looseAnim.StartTimeline();
    }

    //Логика столкновения мусора с препятствиями
    private void OnCollisionEnter(Collision collision)
    {
        // Any contact ends the scripted flight and hands the garbage to physics with gravity.
        if (shooting != null)
        {
            StopCoroutine(shooting);
        }

        rigidbody.useGravity = true;
        if (basketballStand.Contains(collision.collider))
        {
            // Replaces the incoming velocity with a push away from the contact point in the
            // horizontal plane plus an equal upward part, scaled by 10 as a velocity change. For
            // example, a horizontal direction of (1,0,0) gives a velocity of (10,10,0).
            rigidbody.velocity = Vector3.zero;
            Vector3 collisionPoint = collision.GetContact(0).point;
            rigidbody.AddForce(((new Vector3(transform.position.x, 0f, transform.position.z) - new Vector3(collisionPoint.x, 0f, collisionPoint.z)).normalized + Vector3.up) * 10f, ForceMode.VelocityChange);

            // Expects an Animator on the stand or one of its parents that has this state.
            collision.gameObject.GetComponentInParent<Animator>().Play("Armature|ArmatureStaenderAniFailure");
        }

        // Every collision after a throw restarts LastChance, so the vanish timer counts from the
        // latest bounce.
        if (counter > 0)
        {
            if (isActive)
            {
                StopCoroutine(fading);
                isActive = false;
            }
            fading = StartCoroutine(LastChance());
        }
    }

    /// <summary>
    /// Does nothing unless a piece is held.
    /// </summary>
    private void FixedUpdate()
    {
        if (!canThrow)
        {
            return;
        }
        
        // Distance is taken before repositioning and decides where the throw goes.
        float distance = Vector3.Distance(currentPlayer.transform.position, target.transform.position);
        // Circle 1 marks the 30-unit scoring zone around the target.
        CircleBorderInfo.SetCircleBorder(1, target.transform.position, 30f, Color.white, 1f);
        GarbagePositioningOverThePlayer();
        CircleBorderInfo.RefreshCircleBorder(2);
        
        if (!currentPlayer.GetComponent<DefaultPlayer>().isAttacking)
        {
            return;
        }

        if (!canThrow)
        {
            return;
        }

        // Clears the flag first so a held attack triggers only one throw.
        canThrow = false;
        CircleBorderInfo.SetCircleBorder(1, target.transform.position, 0f, Color.white, 0f);
        // Cancels LastChance and the exit fade so neither can hide or respawn the piece
        // mid-flight.
        if (fading != null)
        {
            StopCoroutine(fading);
        }
        if (fadingOut != null)
        {
            StopCoroutine(fadingOut);
        }

        Transform garbageFlyTransform = null;

        //Выполнение 1 условия: бросок с расстояния меньше 30f летит в цель
        if (distance < 30f)
        {
            StartCoroutine(ZoomCircleBorder(0, currentPlayer.transform.position, false, 0f, Color.green, 0.1f, true));
            garbageFlyTransform = target;
        }
        //Выполнение 2 условия: бросок с расстояния меньше 50f летит на середину пути до цели
        else if (distance < 50f)
        {
            StartCoroutine(ZoomCircleBorder(0, currentPlayer.transform.position, false, 0f, Color.yellow, 0.1f, true));
            // Midpoint between the player and the target at the player's height; a player at
            // (0,0,0) and a target at (40,5,0) give (20,0,0).
            defaultTransform.SetPositionAndRotation((currentPlayer.transform.position + new Vector3(target.position.x, currentPlayer.transform.position.y, target.position.z)) / 2f, target.rotation);
            garbageFlyTransform = defaultTransform;
        }

        //Выполнение 3 условия: в остальных случаях мусор летит вперёд от игрока
        if (garbageFlyTransform == null)
        {
            StartCoroutine(ZoomCircleBorder(0, currentPlayer.transform.position, false, 0f, Color.red, 0.1f, true));
            // Far throws land 10 units in front of the player.
            defaultTransform.SetPositionAndRotation(currentPlayer.transform.position + currentPlayer.transform.forward * 10f, currentPlayer.transform.rotation);
            garbageFlyTransform = defaultTransform;
        }
        else
        {
            // Only throws toward the target or the midpoint update the scoring origin; a forward
            // throw keeps the previous value.
            playerPosition = currentPlayer.transform.position;
        }
        show.SetActive(false);//Отключение показа мусора в руках игрока
        Garbage(true);//Включение мешей и коллайдера мусора
        shooting = StartCoroutine(Shooting(transform, new OffsetTransform(garbageFlyTransform)));//Анимация броска
        counter++;//Увеличение счетчика
        
        // Releases the shared flag so another piece can be picked up while this one flies.
        activeGarbage = false;
    }

    /// <summary>
    /// Ignored while any piece is held. Otherwise it cancels this piece's fades, vanish and respawn
    /// fade-in, then arms the throw.
    /// </summary>
    public void enterTrigger()
    {
        if (activeGarbage)
        {
            return;
        }

        this.StopAllCoroutines();
        activeGarbage = true;

        currentPlayer = PlayerInfo.GetMainPlayer();

        float distance = Vector3.Distance(currentPlayer.transform.position, target.transform.position);
        // Restores full opacity in case an earlier FadeOut dimmed the held copy.
        show.GetComponent<MeshRenderer>().material.SetColor(ShaderID.noRegion.tint, new Color(1f, 1f, 1f, 1f));
        GarbagePositioningOverThePlayer();
        show.SetActive(true);
        // Hides the world object and disables its collider and gravity while the copy is in hand.
        Garbage(false);
        canThrow = true;
        // Same thresholds as the throw: under 30 is green, under 50 yellow, otherwise red.
        Color color = distance < 30f ? Color.green : (distance < 50f ? Color.yellow : Color.red);
        StartCoroutine(ZoomCircleBorder(0, transform.position, true, 2f, color, 0.1f, false));
        // The radius is 2 while held and is set back to 1.5 in exitTrigger.
        playerTrigger.radius = 2f;
        CircleBorderInfo.RefreshCircleBorder(2);
    }

    //Расстановка позиций мусора в руках игрока при входе игрока в триггерную зону мусорки
    private void GarbagePositioningOverThePlayer()
    {
        // Moves the held copy's grandparent 1.5 units above the player and turns its parent to the
        // player's facing.
        show.transform.parent.parent.position = currentPlayer.transform.position + Vector3.up * 1.5f;
        show.transform.parent.rotation = currentPlayer.transform.rotation;
    }

    public void exitTrigger()
    {
        // Leaving without throwing fades the held copy out and schedules a respawn; pickup stays
        // disabled until GarbageFadeIn enables it again.
        if (canThrow)
        {
            fadingOut = StartCoroutine(FadeOut());
            GetComponentInChildren<PlayerEventTrigger>().enabled = false;
            StartCoroutine(RuffyCircle(2f));
        }

        playerTrigger.radius = 1.5f;
    }

    //Функция для включения и выключения мусора для условий удаления мусора со сцены
    private void Garbage(bool meshBool, bool colBool, bool gravity)
    {
        mesh.enabled = meshBool;
        col.enabled = colBool;
        rigidbody.useGravity = gravity;
        rigidbody.velocity = Vector3.zero;
    }
    /// <summary>
    /// Also ends the Shooting flight before switching mesh, collider and gravity on or off
    /// together.
    /// </summary>
    public void Garbage(bool on)
    {
        if (shooting != null)
        {
            StopCoroutine(shooting);
        }

        Garbage(on, on, on);
    }

    //Функция для респавна мусора
    public void GarbageRespawn()
    {
        // A zero counter means bounces before the next throw start no LastChance.
        counter = 0;
        transform.position = startPosition;
        Garbage(true);
        StartCoroutine(GarbageFadeIn());
    }

    /// <summary>
    /// Zooming in grows the circle from radius/50 to radius over 50 fixed steps. Zooming out
    /// multiplies circle 0's current radius by i/50 for i from 50 down to 0, so with index 0 and a
    /// start of 2 the radius goes 2, 1.96, 1.88 and so on; size 0 then hides the circle. With
    /// follow set, each step recentres on the main player.
    /// </summary>
    private IEnumerator ZoomCircleBorder(uint index, Vector3 position, bool zoomIn, float radius, Color color, float size, bool follow = false)
    {
        if (zoomIn)
        {
            for (float i = 1f; i < 51f; i++)
            {
                if (follow)
                {
                    position = PlayerInfo.GetMainPlayer().transform.position;
                }

                CircleBorderInfo.SetCircleBorder(index, position, i * radius / 50f, color, size);
                CircleBorderInfo.RefreshCircleBorder(2);
                yield return Utilities.yieldFixedUpdate;
            }
        }
        else
        {
            for (float i = 50f; i >= 0f; i--)
            {
                if (follow)
                {
                    position = PlayerInfo.GetMainPlayer().transform.position;
                }

                CircleBorderInfo.SetCircleBorder(index, position, i * CircleBorderInfo.GetCircleRadius(0) / 50f, color, size);
                CircleBorderInfo.RefreshCircleBorder(2);
                yield return Utilities.yieldFixedUpdate;
            }

            CircleBorderInfo.SetCircleBorder(index, position, 0f, color, 0f);
            CircleBorderInfo.RefreshCircleBorder(2);
        }
    }

    /// <summary>
    /// Shrinks circle 0 linearly from radius to 0 over 171 steps at least 0.01 s apart, recolouring
    /// each step by the player's current distance. It then hides both circles.
    /// </summary>
    private IEnumerator RuffyCircle(float radius)
    {
        for (float i = 170; i >= 0; i--)
        {
            float distance = Vector3.Distance(currentPlayer.transform.position, target.transform.position);
            if (distance < 30f)
            {
                CircleBorderInfo.SetCircleBorder(0, currentPlayer.transform.position, i * radius / 170f, Color.green, 0.1f);
            }
            else if (distance < 50f)
            {
                CircleBorderInfo.SetCircleBorder(0, currentPlayer.transform.position, i * radius / 170f, Color.yellow, 0.1f);
            }
            else
            {
                CircleBorderInfo.SetCircleBorder(0, currentPlayer.transform.position, i * radius / 170f, Color.red, 0.1f);
            }
            
            CircleBorderInfo.RefreshCircleBorder(2);
            yield return new WaitForSeconds(0.01f);
        }
        CircleBorderInfo.SetCircleBorder(0, currentPlayer.transform.position, 0f, Color.white, 0f);
        CircleBorderInfo.SetCircleBorder(1, target.transform.position, 0f, Color.white, 0f);
        CircleBorderInfo.RefreshCircleBorder(2);
    }

    //Анимация исчезновения мусора в руках игрока при выходе игрока из зоны мусорки
    private IEnumerator FadeOut()
    {
        // Alpha is 1 - i/100 and reaches 0 at step 100. The loop runs 170 steps, so the whole fade
        // lasts at least about 1.7 s.
        MeshRenderer showMesh = show.GetComponent<MeshRenderer>();

        for (float i = 0; i < 170; i++)
        {
            showMesh.material.SetColor(ShaderID.noRegion.tint, new Color(1f, 1f, 1f, 1f - i / 100));
            yield return new WaitForSeconds(0.01f);
        }

        // Clears the held state only after the fade, then schedules the respawn and restores
        // opacity for the next pickup.
        canThrow = false;
        activeGarbage = false;

        show.SetActive(false);//Отключение мусора в руках игрока
        transform.parent.GetComponent<DelayedEvent>().InvokeDelayed(respawnTime);
        showMesh.material.SetColor(ShaderID.noRegion.tint, new Color(1f, 1f, 1f, 1f));
    }

    //Полет мусора в цель
    private IEnumerator Shooting(Transform transform, OffsetTransform target)
    {
        // Gravity is off during the scripted arc and back on once it ends, so the garbage falls if
        // it hit nothing.
        if (rigidbody)
        {
            rigidbody.useGravity = false;
        }

        // The parameter hides the component's transform; the flight starts from the held copy's
        // position.
        transform.position = show.transform.position;
        yield return Utilities.VelocityParabolaMovement(transform, target, Vector3.up * 0.1f, velocity);

        if (rigidbody)
        {
            rigidbody.useGravity = true;
        }
    }

    //Последний шанс поднять мусор перед его исчезновением
    private IEnumerator LastChance()
    {
        isActive = true;
        PlayerEventTrigger playerTrigger = GetComponentInChildren<PlayerEventTrigger>();

        float distance = Vector3.Distance(playerPosition, target.transform.position);

        playerTrigger.enabled = true;

        // After the first throw since a respawn, pickup stays enabled for 5 seconds. After later
        // throws, pickup is off and the wait is a flight-time estimate plus 1; a distance of 20 at
        // velocity 10 gives 3 seconds. Velocity must be non-zero for this wait to end.
        if (counter == 1)
        {
            yield return new WaitForSeconds(5f);
        }
        else
        {
            playerTrigger.enabled = false;
            yield return new WaitForSeconds(distance / velocity + 1f);
        }

        playerTrigger.enabled = false;
        StartCoroutine(GarbageVanish());
        isActive = false;
    }
    
    //Начало респавна мусора
    private IEnumerator GarbageVanish()
    {
        // Keeps the piece visible, with no collider or gravity, while it fades from opaque to
        // clear over 101 fixed steps.
        Garbage(true, false, false);
        
        for (float i = 0; i < 101; i++)
        {
            mesh.material.SetColor(ShaderID.noRegion.tint, new Color(1f, 1f, 1f, 1f - i / 100));
            yield return Utilities.yieldFixedUpdate;
        }
        // Fully switched off before the parent's DelayedEvent fires the respawn after respawnTime.
        Garbage(false);
        transform.parent.GetComponent<DelayedEvent>().InvokeDelayed(respawnTime);
    }

    //Визуализация фейда мусора
    private IEnumerator GarbageFadeIn()
    {
        // Fades from clear to opaque over 101 fixed steps, then re-enables the pickup that
        // exitTrigger or LastChance turned off.
        for (float i = 100; i >= 0; i--)
        {
            mesh.material.SetColor(ShaderID.noRegion.tint, new Color(1f, 1f, 1f, 1f - i / 100));
            yield return Utilities.yieldFixedUpdate;
        }

        Garbage(true);
        GetComponentInChildren<PlayerEventTrigger>().enabled = true;  
    }
}
