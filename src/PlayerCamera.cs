/*
 * Keeps one camera position per level and glides between them; Start snaps to the player's level,
 * MoveToLevel takes a zero-based index, and camMoving stays true during each glide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    public List<Vector3> levelLocations = new List<Vector3>();

    [SerializeField] private float moveSpeed;

    public bool camMoving;

    // Start is called before the first frame update
    void Start()
    {
        levelLocations.Add(new Vector3(-0.5f, 0, -10));
        levelLocations.Add(new Vector3(-0.5f, 10, -10));
        levelLocations.Add(new Vector3(-0.5f, 20, -10));
        levelLocations.Add(new Vector3(-0.5f, 30, -10));
        // currentLevel counts from one, so level 2 picks index 1, the point at height 10.
        transform.position = levelLocations[Player.instance.currentLevel - 1];
    }

    public void MoveToLevel(int _level)
    {
        // Indexes past the list end are ignored and start no glide.
        if (_level < levelLocations.Count)
        {
            Debug.Log("Move Camera to: " + levelLocations[_level].ToString());
            StartCoroutine(MoveCamSmoothly(levelLocations[_level]));
        }
    }

    IEnumerator MoveCamSmoothly(Vector3 targetPosition)
    {
        camMoving = true;

        while (transform.position != targetPosition)
        {
            Debug.Log("player being moved to: " + targetPosition.ToString());
            // Each fixed step moves at most moveSpeed, so a 10-unit gap at 0.5 takes 20 steps;
            // MoveTowards lands exactly on the target, which ends the loop.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed);
            yield return new WaitForFixedUpdate();
        }

        camMoving = false;
    }
}
