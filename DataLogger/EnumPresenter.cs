using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.ComponentModel;

namespace DataLogger
{
    /// <summary>
    /// For getting the Descriptions, Balanced Side text, camel-cased enums
    /// </summary>
    public class EnumPresenter
    {
        // To present enum with spaces
        public static string GetDescriptionOf(System.Enum enumValue)
        {
            // balanced side text
            // return input camel-case with space
            StringBuilder balanced = new StringBuilder();

            // "\B[A-Z]" matches an upper-case letter that is not at the start of a word, so
            // "BalancedSideText" becomes "Balanced Side Text".
            Regex rgx = new Regex("\\B[A-Z]", RegexOptions.Compiled);
            balanced.Append(rgx.Replace(enumValue.ToString(), " $&"));

            // A value that is not a single named member, such as combined flags, gives a name that
            // GetMember cannot match, so only the spaced text is returned.
            MemberInfo[] memberInfo = enumValue.GetType().GetMember(enumValue.ToString());

            if (memberInfo != null && memberInfo.Length == 1)
            {
                object[] attributes = memberInfo[0].GetCustomAttributes(typeof(Description), false);

                if (attributes.Length == 1)
                {
                    // A Description attribute overrides the spaced name, so the attribute text is
                    // returned exactly as written.
                    balanced.Clear();
                    balanced.Append(((Description)attributes[0]).Text);
                }
            }

            return balanced.ToString();
        }

        /// <summary>
        /// used for decoration
        /// </summary>
        public class Description : Attribute
        {
            public readonly string Text;

            public Description(string text)
            {
                Text = text;
            }
        }
    }
}
