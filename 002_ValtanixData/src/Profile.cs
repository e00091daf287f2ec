/*
 * A serializable pair of a profile key and its data identifier, kept in the persisted profiles
 * list.
 */
using System;
using UnityEngine;

namespace Valtanix.Data
{
    [Serializable]
    [FormerlyKnownAs("Valtanix.Data.Profile, Assembly-CSharp")]
    [FormerlyKnownAs("Valtanix.Data.Profile, Data")]
    public class Profile
    {
        public string key;
        public string dataIdentifier;
    }
}
