/*
 * Base for scene components that add themselves to GameSave.SaveObjectList in Awake and then load
 * their state at once, and that leave the list on destroy. Subclasses supply Save, Load and Reset.
 */
using UnityEngine;

namespace CalviNor
{
    public abstract class GameSaveObject : MonoBehaviour, GameSaveInterface
    {
        protected virtual void Awake()
        {
            PushToGameSave();
            Load();
        }

        public virtual void PushToGameSave()
        {
            // The Contains check keeps a repeated call from listing the same object twice.
            if (!GameSave.SaveObjectList.Contains(this))
            {
                GameSave.SaveObjectList.Add(this);
            }
        }

        public abstract void Save();
        public abstract void Load();

        public abstract void Reset();

        public virtual void OnDestroy()
        {
            GameSave.SaveObjectList.Remove(this);
        }
    }
}
