/*
 * Pairs a struct value, intended for enum members, with a display string and two lists of aliases;
 * ToString returns the display string.
 */
using System;
using System.Collections.Generic;

namespace Melvimex.DataBinding
{
    [Serializable]
    public class EnumListItem<T> where T : struct
    {
        private T valueMember;
        private string displayMember;
        private List<string> inputAliases;
        private List<string> outputAliases;

        public EnumListItem(T valueMember, string displayMember)
            : this(valueMember, displayMember, new List<string>(), new List<string>())
        {
        }

        public EnumListItem(T valueMember, string displayMember, List<string> inputAliases, List<string> outputAliases)
        {
            this.valueMember = valueMember;
            this.displayMember = displayMember;

            // The lists are stored by reference, so later changes the caller makes to them show
            // through the alias properties.
            this.inputAliases = inputAliases;
            this.outputAliases = outputAliases;

        }

        public T ValueMember
        {
            get { return valueMember; }
        }

        public int Value
        {
            // Boxing then unboxing to int succeeds only when T is int or an enum with an int
            // underlying type; otherwise an InvalidCastException is thrown.
            get { return (int)(object)valueMember; }
        }

        public string DisplayMember
        {
            get { return displayMember; }
        }

        public List<string> InputAliases
        {
            get { return inputAliases; }
        }

        public List<string> OutputAlises
        {
            get { return outputAliases; }
        }

        public override string ToString()
        {
            return displayMember;
        }
    }
}
