/*
 * Keeps a registry of level objects that must be restored when the level resets. AddToList gives
 * each object a new ID and records its reset type. DoReset walks the IDs in registration order and
 * calls the matching component's reset method. SetSolved marks IDs as solved and drops them, so
 * solved objects are no longer reset.
 */
using UnityEngine;
using System.Collections.Generic;
public class LevelManager : MonoBehaviour {
    /// <summary>
    /// Incremented before use, so IDs start at 1 and are never reused after removal.
    /// </summary>
    private int latestID = 0;

    /// <summary>
    /// Holds the registration order that DoReset follows; an ID must be added to or removed from
    /// both collections together.
    /// </summary>
    public List<int> IDList = new List<int>();
    public Dictionary<int, ResetInfo> resetDictionary = new Dictionary<int, ResetInfo>();

    public void DoReset() {
        for (int a = 0; a < IDList.Count; a++) {
            // A solved flag is cleared before the component's own reset runs.
            if (resetDictionary[IDList[a]].isCurrentlySolved) {
                resetDictionary[IDList[a]].SetItemSolved(false);
            }
            // Each type expects its matching component on obj, because the reset call goes
            // straight through GetComponent.
            switch (resetDictionary[IDList[a]].type) {
                case ResetType.Switch:
                    resetDictionary[IDList[a]].obj.GetComponent<Switch>().Reset();
                    break;
                case ResetType.SideNarrative:
                    resetDictionary[IDList[a]].obj.GetComponent<SideNarrative>().DoReset();
                    break;
                case ResetType.CinematicNarrative:
                    resetDictionary[IDList[a]].obj.GetComponent<CinematicManager>().DoReset();
                    break;
                case ResetType.PhysicalItem:
                    resetDictionary[IDList[a]].obj.GetComponent<ResetableObject>().DoReset();
                    break;
                case ResetType.SolveScript:
                    resetDictionary[IDList[a]].obj.GetComponent<SolveScript>().DoReset();
                    break;
                case ResetType.Key:
                    resetDictionary[IDList[a]].obj.GetComponent<Key>().DoReset();
                    break;
                case ResetType.AutoPlatform:
                    resetDictionary[IDList[a]].obj.GetComponent<AutoPlatforms2>().Reset();
                    break;
                case ResetType.PushupPlatform:
                    resetDictionary[IDList[a]].obj.GetComponent<PushupPlatform>().Reset();
                    break;
                case ResetType.Turret:
                    resetDictionary[IDList[a]].obj.GetComponent<Turrets>().Reset();
                    break;
            }
        }
    }

    private void RemoveSolvedItems() {
        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (int a = IDList.Count - 1; a > -1; a--) {
            if (resetDictionary[IDList[a]].isCurrentlySolved) {
                resetDictionary.Remove(IDList[a]);
                IDList.RemoveAt(a);
            }
        }
    }

    public int AddToList(GameObject obj, ResetType type) {
        latestID++;
        ResetInfo newInfo = new ResetInfo(obj, type);
        IDList.Add(latestID);
        resetDictionary.Add(latestID, newInfo);
        
        return latestID;
    }

    /// <summary>
    /// Every ID must be registered, or the dictionary indexer throws KeyNotFoundException; removal
    /// happens only after all the IDs are marked.
    /// </summary>
    public void SetSolved(params int[] IDs) {
        for (int a = 0; a < IDs.Length; a++) {
            resetDictionary[IDs[a]].SetItemSolved(true);
        }
        RemoveSolvedItems();
    }

    public enum ResetType {
        Switch, SideNarrative, CinematicNarrative, PhysicalItem, SolveScript, Key, AutoPlatform, PushupPlatform, Turret
    }

    /// <summary>
    /// Pairs a registered object with its reset type and a solved flag that starts false.
    /// </summary>
    public class ResetInfo {
        public GameObject obj;
        public ResetType type;
        public bool isCurrentlySolved;

        public ResetInfo(GameObject cObj, ResetType cType) {
            this.obj = cObj;
            this.type = cType;
            isCurrentlySolved = false;
        }
        public void SetItemSolved(bool isTrue) {
            isCurrentlySolved = isTrue;
        }
        public void AmISolved() {
            print("I am " + obj.ToString() + " and I am " + isCurrentlySolved);
        }
    }
}
