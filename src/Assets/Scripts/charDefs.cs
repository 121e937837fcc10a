/*
 * Keeps a list of per-character definitions as a Unity asset and indexes them by Character when
 * the asset is enabled, so GetChar returns the matching definition, or null when none is
 * registered.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL{
  [CreateAssetMenu(fileName = "CharDefs", menuName = "DQ2/CharDefs")]
  public class CharDefs : ScriptableObject {
    public float talkTimePerLetter;
    public List<CharDef> charDefs;
    [System.NonSerialized]
    public  Dictionary<Character,CharDef> charDic;

    /*** How quickly characters appear in dialog ***/
    public int lettersPerSec              = 20;

    public CharDef GetChar(Character type){
      CharDef def = null;
      charDic.TryGetValue(type, out def);

      return def;
    }

    /// <summary>
    /// The lookup is built only once; when two entries share a character, only the first is
    /// initialised and kept.
    /// </summary>
    private void OnEnable(){
      if( charDic == null ){
        charDic = new Dictionary<Character,CharDef>();
        for(int i = 0; i < charDefs.Count; i++){
          CharDef tmp = charDefs[i];
          if(!charDic.ContainsKey(tmp.character)){
            tmp.Init();
            charDic.Add(tmp.character, tmp);
          }
        }
      }
    }
  }
}
