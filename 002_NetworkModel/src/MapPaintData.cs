/*
 * Maps comic person values to pin textures: GetTexNameForPin returns the texture of the first
 * entry with that person, or null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPaintData : MonoBehaviour
{
    [System.Serializable]
    public class PersonData
    {
        public LevelData.Comics.PersonList person;
        public Texture2D pinTexture;
    }
    
    public List<PersonData> personDatas = new List<PersonData>();

    public Texture2D GetTexNameForPin(LevelData.Comics.PersonList person)
    {
        var data = personDatas.Find(a => a.person == person);
        
        return data != null ? data.pinTexture : null;
    }
}
