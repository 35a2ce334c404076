using System;
using System.Collections;

namespace Conan_Stats
{ 
    /// <summary>
    /// Orders party members by Name only, ignoring case, so two members whose names differ only in
    /// case compare as equal.
    /// </summary>
    class PartyNameCompare : IComparer 
    {
        private CaseInsensitiveComparer gCISC;

        public PartyNameCompare()
        {
            gCISC = new CaseInsensitiveComparer();
        }

        #region IComparer Members

        int IComparer.Compare(Object x, Object y)
        {
            AoCLogParser.AoCConstants.stPartyMember PlayerX;
            AoCLogParser.AoCConstants.stPartyMember PlayerY;

            // casting the parameters to the type we know them to be..
            PlayerX = (AoCLogParser.AoCConstants.stPartyMember)x;
            // Both casts throw InvalidCastException if anything other than an stPartyMember
            // reaches the comparer; null also fails here because the type is a struct.
            PlayerY = (AoCLogParser.AoCConstants.stPartyMember)y;

            // compare the party name & return
            return gCISC.Compare(PlayerX.Name, PlayerY.Name);
        }

        #endregion
    }
}
