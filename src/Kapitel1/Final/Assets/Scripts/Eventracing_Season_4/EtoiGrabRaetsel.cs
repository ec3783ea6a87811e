using UnityEngine;
using UltEvents;
using System.Collections;

/// <summary>
/// Grab puzzle: an Etoi appears on one random child plate. Each grab lights the next entry of
/// activated, and grabbing often enough before the timer runs out solves it.
/// </summary>
public sealed class EtoiGrabRaetsel : MonoBehaviour
{
    [SerializeField]
    private float time = 2f;
    [SerializeField]
    private float resetTime = 5f;

    private GameObject[] children;
    private int lastPos;
    [SerializeField]
    private GameObject[] activated;
    private int count = 0;

    [SerializeField]
    private UltEvent solved;

    void Start()
    {
        // de Children werden erkannt und Etoi's werden in zufälligen Löchern (mit Farben) platziert.
        children = new GameObject[gameObject.transform.childCount];

        for (int i = 0; i < children.Length; i++)
        {
            // die children bekommen einen Collider (Versteck Script) zugewiesen
            children[i] = gameObject.transform.GetChild(i).gameObject;
            // Each child needs a BoxCollider on itself or below it. That object receives Versteck
            // and Attackable.
            GameObject mesh = children[i].GetComponentInChildren<BoxCollider>().gameObject;

            mesh.AddComponent<Versteck>();
            mesh.AddComponent<Attackable>();
        }

        lastPos = Random.Range(0, children.Length);
        children[lastPos].GetComponent<Animator>().SetBool("etoi", true);
    }

    public void NextPosition()
    {
        // Cancels the running Timer, so each grab restarts the countdown.
        StopAllCoroutines();

        // The counter is raised before the check, so the grab that lights the last entry fires
        // solved.
        activated[count++].SetActive(true);

        if (count < activated.Length)
        {
            // neue Position wird ausgesucht
            StartCoroutine(Timer());

            // Draws from one value fewer and shifts up past lastPos, so the same plate never comes
            // twice in a row. With 5 plates and lastPos 2, it draws 0..3; 2 becomes 3 and 3
            // becomes 4. Needs at least two children.
            int newPos = Random.Range(0, children.Length - 1);

            if (newPos >= lastPos)
            {
                newPos++;
            }

            lastPos = newPos;

            // Die zufällig ausgewählte Platte bekommt Etoi zugewiesen
            children[lastPos].GetComponent<Animator>().SetBool("etoi", true);
        }
        else
        {
            solved.Invoke();
        }
    }

    public IEnumerator Timer()
    {
        // Hat der Spieler ein Etoi genommen, verschwinden alle Etoi's. Es wird nach einer gewissen Zeit (resetTime) neu ausgewählt.
        yield return new WaitForSeconds(time);
        foreach (GameObject child in children)
        {
            Animator animator = child.GetComponentInChildren<Animator>();
            animator.SetBool("etoi", false);
            animator.Play("Platte Stomp");
            child.GetComponentInChildren<Versteck>().timeOver = true;
        }

        // Time ran out, so progress and lights start over.
        count = 0;

        foreach (GameObject obj in activated)
        {
            obj.SetActive(false);
        }

        yield return new WaitForSeconds(resetTime);
        foreach (GameObject child in children)
        {
            child.GetComponentInChildren<Versteck>().timeOver = false;
        }

        lastPos = Random.Range(0, children.Length);
        children[lastPos].GetComponent<Animator>().SetBool("etoi", true);
    }
}
