/*
 * Lets the user browse a set of stage pieces with the arrow keys. Awake makes one inactive copy of
 * each prefab. Left and right show the previous or next copy with wraparound, and up and down turn
 * the shown copy by 90 degrees.
 */
using UnityEngine;
using System.Collections.Generic;

public class Selaamo : MonoBehaviour {

    public GameObject[] variousPieces;
    private List<GameObject> stagePieces = new List<GameObject>();
    private int index;

    void Awake()
    {
        index = 0;
        stagePieces = new List<GameObject>();
        for (int i = 0; i < variousPieces.Length; i++)
        {
            GameObject obj = (GameObject)Instantiate(variousPieces[i]);
            obj.SetActive(false);
            // The StagePopulate component is removed from each copy, so browsed pieces are shown
            // without it.
            Destroy(obj.GetComponent<StagePopulate>());
            stagePieces.Add(obj);
        }
    }

    void Start()
    {
        UpdateBrowsing();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Browse(1);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Browse(-1);
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            RotateCurrent(1);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            RotateCurrent(-1);
        }
    }

    public void Browse(int dir)
    {
        index += dir;
        // Wraps in both directions. With 4 pieces, index 0 minus 1 becomes 3, and index 3 plus 1
        // becomes 0.
        if (index < 0)
            index = stagePieces.Count - 1;
        else if (index >= stagePieces.Count)
            index = 0;

        UpdateBrowsing();
    }

    private void UpdateBrowsing()
    {
        for (int i = 0; i < stagePieces.Count; i++)
        {
            stagePieces[i].SetActive(false);
        }
        // Requires at least one entry in variousPieces so that index points at a real copy.
        stagePieces[index].SetActive(true);
    }

    public void RotateCurrent(int dir)
    {
        // Rotate uses local space by default, so this turns the piece about its own up axis.
        stagePieces[index].transform.Rotate(Vector3.up * 90.0F * dir);
    }
}
