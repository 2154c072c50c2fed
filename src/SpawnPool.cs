using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour {

    public GameObject prefab;
    private List<GameObject> _objs;
    private int _pooledAmount;
    private float activationTimer;
    private readonly float initialTimerValue = 10.0f;    //10 seconds
    private int objId = 1;

    /// <summary>
    /// Returns 0 while any target is neither healed nor dead, 2 when all are dead, 4 when all are
    /// healed (also looping every target's effect), and 3 for a mix. The later checks override the
    /// earlier ones, so with nine targets, nine dead gives 2 rather than 3.
    /// </summary>
    public int allHealed()
    {
        int result = 0;
        int countHealed = 0;
        int countDead = 0;
        foreach (GameObject t in _objs)
        {
            var healed = t.GetComponent<Target>().isHealed();
            var dead = t.GetComponent<Target>().isDead();

            if (!healed && !dead)
            {
                // Stopping at the first unresolved target leaves the counts short of the list
                // size, so the result stays 0.
                break;
            }

            if(healed)
            {
                countHealed += 1;
            }

            if(dead)
            {
                countDead += 1;
            }
        }

        if(countDead+countHealed == _objs.Count)
        {
            result = 3;
        }

        if (countDead == _objs.Count)
        {
            result = 2;
        }

        if (countHealed == _objs.Count)
        {
            result = 4;
            foreach (GameObject t in _objs)
            {
                t.GetComponent<Target>().playTrueEnd();
            }
        }

        Debug.Log("Healed count: " + countHealed);
        Debug.Log("Dead count: " + countDead);

        return result;
    }

    // Use this for initialization
    void Start()
    {
        this.activationTimer = this.initialTimerValue;

        _objs = new List<GameObject>();                                                 // Create an empty GameObjects list

        _pooledAmount = 9;
        
        this.InitializePoolList();      // Create a list of disabled game objects from the pool
        // Only the first target is shown at once; the rest appear one every 10 seconds in Update.
        _objs[0].SetActive(true);       //Allow a first one to appear on screen
    }

    void InitializePoolList()
    {
        for (int i = 0; i < _pooledAmount; i++)
        {
            this.CreateToPool();
        }
    }

    void CreateToPool()
    {
        GameObject newPoolObject = Instantiate(prefab);                         // Create new game object from the prefab of the spawnPool
        newPoolObject.SetActive(false);                                         // Disable all the game objects
        newPoolObject.transform.parent = this.gameObject.transform;             // Set the parent to the object that contains the SpawnPool.cs script
        _objs.Add(newPoolObject);                                               // Add the object to the list
    }

    private void Update()
    {
        this.activationTimer -= Time.deltaTime;

        if (this.activationTimer <= 0)
        {
            float randomValue = UnityEngine.Random.Range(-9.0f, 9.0f);

            // objId starts at 1 because index 0 was activated in Start.
            Vector3 newTargetPosition = _objs[this.objId].transform.position;
            newTargetPosition.x = randomValue;
            newTargetPosition.y = prefab.transform.position.y;     //Back on the prefab's row: a healed one hid above the top
            _objs[this.objId].transform.position = newTargetPosition;  //Change the horizontal position of new object

            _objs[this.objId].SetActive(true);                                      //Activate the new object
            
            //Set the next object/Activate next object
            if( objId < _objs.Count )
            {
                this.activationTimer = this.initialTimerValue;                      //Get the new value to count down until activation of next object
                // Wraps to 0 after the last index, so targets hidden after being healed are shown
                // again in turn.
                objId = (objId+1 < _objs.Count) ? objId+1 : 0;
            }
        }
    }
}
