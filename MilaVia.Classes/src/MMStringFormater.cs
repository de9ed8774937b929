using System;
using System.Collections.Generic;

namespace MilaVia.Classes
{
    /// <summary>
    /// value usage
    /// </summary>
    public class MMStringFormaterUsage
    {
        /// <summary>
        /// usage parameter name
        /// </summary>
        public String usageName;
        /// <summary>
        /// usage parameter name
        /// </summary>
        public String usageValue;
    }
    /// <summary>
    /// class holding all usages of particular string formater.
    /// </summary>
    public class MMStringFormaterUsages : List<MMStringFormaterUsage>
    {
        /// <summary>
        /// register usage och particular formater
        /// </summary>
        /// <param name="name">usageName</param>
        /// <param name="value">usageValue</param>
        public void Add(String name, String value)
        {
            // Convenience overload that wraps a name and value pair into one usage entry.
            MMStringFormaterUsage usage = new MMStringFormaterUsage();
            usage.usageName = name;
            usage.usageValue = value;
            Add(usage);
        }
    }
    /// <summary>
    /// Class that holds information about StringFormater - anybody that uses
    /// string formater could register that class to the StringProcess and server
    /// as a part of formating proccess.
    /// </summary>
    public class MMStringFormater
    {
        /// <summary>
        /// Delegate for handling getting of the values for the parmater.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="sender">custom value as the formater - to identifiate particular object that calls the formater</param>
        /// <returns>formated value</returns>
        public delegate String GetFormaterValue(String parameter, IList<Object> arguments, Object sender);

        /// <summary>
        /// A trimmer removes its part from the front of orgValue and returns that part, or null
        /// when the text does not fit.
        /// </summary>
        public delegate String TrimFormaterValue(ref String orgValue); 
        
        /// <summary>
        /// Parameter Name - it should be uniqkue in one process
        /// </summary>
        private String name;
        /// <summary>
        /// Parameter description.
        /// </summary>
        private String description;
        /// <summary>
        /// Display name - short description about parameter.
        /// </summary>
        private String displayName;
        /// <summary>
        /// Get string formater value.
        /// </summary>
        public event GetFormaterValue OnGetFormaterValue;
        /// <summary>
        /// Trim formate value function if exists
        /// </summary>
        public event TrimFormaterValue OnTrimFormaterValue;
        /// <summary>
        /// usages of string formater
        /// </summary>
        private MMStringFormaterUsages usages;
        /// <summary>
        /// property for accessing parameter name.
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// property for accessing description name.
        /// </summary>
        public String Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// property for accessing dysplayName.
        /// </summary>
        public String DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        /// <summary>
        /// test property.
        /// </summary>
        private Boolean activated = true;
        /// <summary>
        /// property for accessing activated.
        /// </summary>
        public Boolean Activated
        {
            get { return activated; }
            set { activated = value; }
        }
        /// <summary>
        /// property with usages of string formater
        /// </summary>
        public MMStringFormaterUsages Usages
        {
            get
            {
                if (usages == null)
                    usages = new MMStringFormaterUsages();
                return usages;
            }
        }
        /// <summary>
        /// constructor for advance 
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="description"></param>
        /// <param name="OnGetFormaterValue"></param>
        public MMStringFormater(String parameterName, String description, GetFormaterValue OnGetFormaterValue)
        {
            name = parameterName;
            this.description = description;
            // The handler may be null; GetValue then returns the placeholder unchanged.
            this.OnGetFormaterValue += OnGetFormaterValue;
        }
        public MMStringFormater(String parameterName, String description, GetFormaterValue OnGetFormaterValue, TrimFormaterValue OnTrimFormaterValue)
        {
            name = parameterName;
            this.description = description;
            this.OnGetFormaterValue += OnGetFormaterValue;
            this.OnTrimFormaterValue += OnTrimFormaterValue;
        }
        /// <summary>
        /// Generic function to get formater value. 
        /// </summary>
        /// <param name="orgValue"></param>
        /// <param name="param"></param>
        /// <param name="sender">custom value as the formater - to identifiate particular object that calls the formater</param>
        /// <returns></returns>
        public String GetValue(String orgValue, IList<Object> arguments, Object sender)
        {
            // By default the name is wrapped again, so "X" becomes "[%X%]" and an unhandled
            // parameter stays in the text.
            String result = UnStripParam(orgValue);
            if (OnGetFormaterValue != null)
                result = OnGetFormaterValue(orgValue, arguments, sender);
            // Arguments are applied after the handler, so "replace" works on the handler's output.
            HandleArguments(ref result, arguments);
            return result;
        }
        public String TrimValue(ref String orgValue)
        {
            // Without a trimmer the result is null, which ParseString treats as no match.
            if (OnTrimFormaterValue != null)
                return OnTrimFormaterValue(ref orgValue);
            else
                return null;
        }
        /// <summary>
        /// String parameter argument delimeter char.
        /// </summary>
        public static Char StringParameterArgumentDelimeter = ';';
        /// <summary>
        /// String that start a parameter
        /// </summary>
        public static String StringParameterBegin = "[%";
        /// <summary>
        /// Default parameter end
        /// </summary>
        public static String StringParameterEnd = "%]";
        private static String StringArgumentValueBegin = "(";
        private static String StringArgumentValueEnd = ")";
        private static Char StringArgumentValueDelimeter = ',';

        #region EXPORT TO EXCEL AND WORD ARGUMENTS
        private static String StringParameterReplaceArgument = "replace";
        /// <summary>
        /// RResolv "print" string argument
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        public static String[] ResolveArgument(String argumentName, String argument)
        {
            if (!String.IsNullOrEmpty(argument))
            {
                // For argument name "replace" and argument "replace(a,b)", the result is
                // {"a","b"}.
                String beginArg = argumentName + StringArgumentValueBegin;
                Int32 iStart = argument.IndexOf(beginArg);
                // The first ")" in the argument is used, so a value that contains ")" is cut
                // short.
                Int32 iEnd = argument.IndexOf(StringArgumentValueEnd);
                if (iStart >= 0 && iEnd > iStart)
                {
                    String values = argument.Substring(iStart + beginArg.Length, iEnd - iStart - beginArg.Length);
                    if (!String.IsNullOrEmpty(values))
                        return values.Split(StringArgumentValueDelimeter);
                }
            }
            // An empty array, never null, when the argument is missing or empty.
            return new String[0];
        }
        /// <summary>
        /// Replace [BARCODE;replace(a,b)]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        private static Boolean HandleReplaceArgument(ref String value, String argument)
        {
            String[] vals = ResolveArgument(StringParameterReplaceArgument, argument);
            //has change format to be value and format
            if ((vals.Length == 2) && (value == vals[0]))
            {
                value = vals[1];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Handle Argument
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        private static Boolean HandleArgument(ref String value, String argument)
        {
            if (HandleReplaceArgument(ref value, argument))
                return true;
            return false;
        }
        /// <summary>
        /// This function handle all parameters to produce the final measure values that fit to naming conventions
        /// for interfaces system.
        /// </summary>
        /// <param name="arguments"></param>
        public static void HandleArguments(ref String value, IList<Object> arguments)
        {
            if (arguments != null)
            {
                // Each element is cast to String, so arguments must hold strings only.
                foreach (String arg in arguments)
                    HandleArgument(ref value, arg);
            }
        }
        #endregion
        /// <summary>
        /// This function strip value out of start and end and returns it.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static String StripParam(String param)
        {
            // Removes every occurrence of the markers, not only those at the ends.
            param = param.Replace(StringParameterBegin, "");
            param = param.Replace(StringParameterEnd, "");
            return param;
        }
        /// <summary>
        /// This function adds parameter start and end to the parameter.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static String UnStripParam(String param)
        {
            // "X" becomes "[%X%]".
            return StringParameterBegin + param + StringParameterEnd;
        }
        /// <summary>
        /// This function strip parameter and its arguments.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="arguments">out prameter with argument list</param>
        /// <returns>returns stripped parameters value</returns>
        public static String StripParamAndArguments(String param, out IList<Object> arguments)
        {
            // Arguments is never null on return, even for empty input.
            arguments = new List<object>();
            if (!String.IsNullOrEmpty(param))
            {
                // "DATE;replace(a,b)" gives the name "DATE" and the arguments {"replace(a,b)"}.
                String[] ps = param.Split(StringParameterArgumentDelimeter);
                if (ps != null)
                {
                    if (ps.Length > 0)
                        param = ps[0];
                    if (ps.Length > 1)
                        for (Int32 i = 1; i < ps.Length; i++)
                            arguments.Add(ps[i]);
                }
            }
            return param;
        }
    }
    public class MMStringFormaters : List<MMStringFormater>
    {
        /// <summary>
        /// Depth of nested FormatString calls.
        /// </summary>
        private Int32 recursionDepth;
        /// <summary>
        /// This function find Formater in the list.
        /// </summary>
        /// <param name="ParamName">Find parameter name</param>
        /// <returns>MMStringFormater or null if not found</returns>
        public MMStringFormater FindFormater(String ParamName)
        {
            return FindFormater(ParamName, true);
        }
        /// <summary>
        /// This function find Formater in the list.
        /// </summary>
        /// <param name="sParamName">Find parameter name</param>
        /// <returns>MMStringFormater or null if not found</returns>
        public MMStringFormater FindFormater(String sParamName, Boolean bCaseSensitive)
        {
            // Case-insensitive search upper-cases both sides. sParamName must not be null.
            if (!bCaseSensitive)
                sParamName = sParamName.ToUpper();
            foreach (MMStringFormater sf in this)
            {
                if (bCaseSensitive)
                {
                    if (sParamName == sf.Name)
                        return sf;
                }
                else
                    if (sParamName == sf.Name.ToUpper())
                        return sf;
            }
            return null;
        }
        /// <summary>
        /// Returns DateTime formated value
        /// </summary>
        public static String GetDateTimeValue(String parameter, IList<Object> arguments, Object sender)
        {
            // The parameter name itself is the format string, so a formatter named "yyyy" yields
            // the current year.
            return DateTime.Now.ToString(parameter);
        }
        /// <summary>
        /// Returns DateTime formated value
        /// </summary>
        public static String GetFormatedDateTime(String parameter, IList<Object> arguments, Object sender)
        {
            if ((arguments != null) && (arguments.Count > 0))
            {
                // The first argument is the format, for example "[%NOW;dd.MM.yyyy%]".
                String format = MMUtils.GetAsString(arguments[0]);
                if (!String.IsNullOrEmpty(format))
                {
                    try
                    {
                        return DateTime.Now.ToString(format);
                    }
                    catch
                    {
                    }
                }
            }
            // A missing or invalid format falls back to the default DateTime text.
            return DateTime.Now.ToString();
        }
        /// <summary>
        /// Returns DateTime formated value
        /// </summary>
        public static String GetDateTimeValueUpCase(String parameter, IList<Object> arguments, Object sender)
        {
            // The parameter name is used as the format, as in GetDateTimeValue, and the result is
            // upper-cased.
            return DateTime.Now.ToString(parameter).ToUpper();
        }
        /// <summary>
        /// function chold be use "in delegates about trimming order numbers"
        /// </summary>
        /// <param name="i_orgValue"></param>
        /// <param name="i_lenght"></param>
        /// <param name="i_letters"></param>
        /// <param name="i_numbers"></param>
        /// <returns></returns>
        /// 
        private static Boolean ContainsChar(IList<Char> chars, Char chr)
        {
            // A null list allows no extra characters.
            return (chars != null) && (chars.Contains(chr));
        }
        private static String StripValue(ref String orgValue, Int32 lenght, Boolean letters, Boolean numbers, IList<Char> validChars)
        {
            // A positive length demands exactly that many matching characters; -1 takes as many as
            // match. Strip2DigitValue on "12AB" returns "12" and leaves "AB". On "1A" it returns
            // null and leaves "A": characters already taken stay removed.
            String result = null;
            if (!String.IsNullOrEmpty(orgValue))
                while ((orgValue.Length > 0) && (lenght != 0))
                {
                    Char chr = orgValue[0];
                    // The count is lowered before the check. With a fixed length, a mismatch
                    // before the count is reached leaves it at 0 or more and returns null.
                    lenght--;
                    if ((letters && Char.IsLetter(chr)) ||
                        (numbers && Char.IsNumber(chr)) ||
                        ContainsChar(validChars, chr))
                    {
                        result += chr;
                        orgValue = orgValue.Remove(0, 1);
                        continue;
                    }
                    else
                    {
                        // With -1 the count is negative, so a mismatch ends the match and returns
                        // what was taken. If the first character did not match, that is null.
                        if (lenght >= 0)
                            return null;
                        else
                            return result;
                    }
                }
            // The input ended before the required count was reached.
            if (lenght > 0)
                return null;
            return result;
        }
        /// <summary>
        /// Strip 3 letter code
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip3LetterCode(ref String orgValue)
        {
            return StripValue(ref orgValue, 3, true, false, null);
        }
        /// <summary>
        /// Strip 2 letter code
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip2LetterCode(ref String orgValue)
        {
            return StripValue(ref orgValue, 2, true, false, null);
        }
        /// <summary>
        /// Strip 1 letter value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip1LetterValue(ref String orgValue)
        {
            return StripValue(ref orgValue, 1, true, false, null);
        }
        /// <summary>
        /// Strip 2 letter value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip2LetterValue(ref String orgValue)
        {
            return StripValue(ref orgValue, 2, true, false, null);
        }
        /// <summary>
        /// Strip 5 letter value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip5LetterValue(ref String orgValue)
        {
            return StripValue(ref orgValue, 5, true, false, null);
        }
        /// <summary>
        /// Strip 2 digit value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip2DigitValue(ref String orgValue)
        {
            return StripValue(ref orgValue, 2, false, true, null);
        }
        /// <summary>
        /// Strip 4 digit value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip4DigitValue(ref String orgValue)
        {
            return StripValue(ref orgValue, 4, false, true, null);
        }
        /// <summary>
        /// Strip all letters
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String StripAllLetters(ref String orgValue)
        {
            return StripValue(ref orgValue, -1, true, false, null);
        }
        /// <summary>
        /// Strip all numbers
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String StripAllNumbers(ref String orgValue)
        {
            return StripValue(ref orgValue, -1, false, true, null);
        }
        /// <summary>
        /// Strip all letters, and some other chars <-> allow "Name" characters
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String StripName(ref String orgValue)
        {
            // Letters, digits and '-' are accepted.
            IList<Char> validChars = new List<char>();
            validChars.Add('-');
            return StripValue(ref orgValue, -1, true, true, validChars);
        }
        public static String StripNameWithSpace(ref String orgValue)
        {
            IList<Char> validChars = new List<char>();
            validChars.Add('-');
            validChars.Add(' ');
            return StripValue(ref orgValue, -1, true, true, validChars);
        }
        /// <summary>
        /// Strip all letters and numbers
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String StripAllNumbersOrLetters(ref String orgValue)
        {
            return StripValue(ref orgValue, -1, true, true, null);
        }
        /// <summary>
        /// Strip 2 digit or letters value
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String Strip2NumbersOrLetters(ref String orgValue)
        {
            return StripValue(ref orgValue, 2, true, true, null);
        }
        /// <summary>
        /// Strip all letters and numbers, dot and space(' ')
        /// </summary>
        /// <param name="orgValue"></param>
        /// <returns></returns>
        public static String StripWholeLine(ref String orgValue)
        {
            // Letters, digits, '.' and ' ' are accepted, until the first other character such as a
            // line break.
            IList<Char> validChars = new List<char>();
            validChars.Add('.');
            validChars.Add(' ');
            return StripValue(ref orgValue, -1, true, true, validChars);
        }

        /// <summary>
        /// This function formats string according to string formaters.
        /// </summary>
        /// <param name="inputString"></param>
        /// <param name="sender">custom value as the formater - to identifiate particular object that calls the formater</param>
        /// <returns></returns>
        public String FormatString(String inputString, Object sender)
        {
            //Check recursion walls
            if (recursionDepth == 10)
                return inputString;
            try
            {
                recursionDepth++;
                String result = "";
                if (!String.IsNullOrEmpty(inputString))
                {
                    //Walk thru string
                    while (inputString.Length > 0)
                    {
                        //Find end of param (by field end)
                        Int32 posIndex = inputString.IndexOf(MMStringFormater.StringParameterEnd);
                        // The text must start with "[%" and have "%]" after it. A "%]" found
                        // earlier in the text than this begin marker makes it a plain character.
                        if (inputString.StartsWith(MMStringFormater.StringParameterBegin) &&
                            (posIndex > MMStringFormater.StringParameterBegin.Length))
                        {
                            // param - strip begin and end
                            String param = inputString.Substring(
                                MMStringFormater.StringParameterBegin.Length,
                                posIndex - MMStringFormater.StringParameterEnd.Length);
                            //remove parameters from the param 
                            IList<Object> arguments = null;
                            param = MMStringFormater.StripParamAndArguments(param, out arguments);
                            //find formater
                            MMStringFormater sf = FindFormater(param);
                            if (sf != null)
                            {
                                //buid param value
                                String paramValue = sf.GetValue(param, arguments, sender);
                                //Add it to the end.
                                result += paramValue;
                            }
                            else
                                result += inputString.Substring(0, posIndex + MMStringFormater.StringParameterEnd.Length);
                            //finally remove param.
                            inputString = inputString.Remove(0, posIndex + MMStringFormater.StringParameterEnd.Length);
                        }
                        else
                        {
                            // Plain text is copied one character at a time.
                            result += inputString[0];
                            inputString = inputString.Remove(0, 1);
                        }
                    }
                }
                // Output that still holds both markers is formatted again, so handlers may return
                // placeholders. Unknown placeholders keep it recursing until the depth cap.
                if (!String.IsNullOrEmpty(result))
                    //If there are another strings
                    if (result.Contains(MMStringFormater.StringParameterBegin) &&
                        result.Contains(MMStringFormater.StringParameterEnd))
                        //Proceed PostProssing until no strings to proccess.
                        result = FormatString(result, sender);
                return result;
            }
            finally
            {
                // Runs on every exit, including exceptions, so the depth counter stays balanced.
                recursionDepth--;
            }
        }
        /// <summary>
        /// Remove LCarretNL from the start of the string.
        /// </summary>
        /// <param name="str"></param>
        private void RemoveNLcaretFromTheStart(ref String str)
        {
            if (!String.IsNullOrEmpty(str))
                while (str.Length > 0)
                {
                    if (str.StartsWith("\n"))
                        str = str.Remove(0, 1);
                    else
                        if (str.StartsWith("\r"))
                        str = str.Remove(0, 1);
                    else
                        break;
                }
        }
        /// <summary>
        /// Process string ignore part.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="formatedString"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private Boolean ProcessIgnoredText(ref String format, ref String formatedString, out String errorMessage)
        {
            errorMessage = "";
            //Obtain filter ignore string.
            String filterIgnorStr = "";
            // The text to skip up to is the format text after [%IGNORE%] up to the next line
            // break.
            while (format.Length > 0)
            {
                if (!format.StartsWith("\n") && !format.StartsWith("\r"))
                {
                    filterIgnorStr += format[0];
                    format = format.Remove(0, 1);
                }
                else
                {
                    //LRCarret chars are not parts of IGNORED parameter - remove them from the format.
                    RemoveNLcaretFromTheStart(ref format);
                    break;
                }
            }
            if (!String.IsNullOrEmpty(filterIgnorStr))
            {
                Int32 iStrIDX = formatedString.IndexOf(filterIgnorStr);
                // The ignored text and the text it was found by are both removed from the input.
                if (iStrIDX >= 0)
                    formatedString = formatedString.Remove(0, iStrIDX + filterIgnorStr.Length);
                else
                {
                    errorMessage = "Problem decoding string. Parameter for ignore flag '" +
                        filterIgnorStr + "' not found in '" + formatedString + "'";
                    // The input is cleared on failure; the caller returns null.
                    formatedString = "";
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Function process formatedString. All parameters are got out of formatedString.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="formatedString"></param>
        public IList<MMStringFormaterValue> ParseString(String format, String formatedString, out String errorMessage)
        {
            errorMessage = "";
            List<MMStringFormaterValue> parameters = null;
            Boolean nextOptional = false;
            if (!String.IsNullOrEmpty(format))
            {
                //Instance of param name vs value
                parameters = new List<MMStringFormaterValue>();
                //Walk thru parameters.
                while (format.Length > 0)
                {
                    // A literal backslash followed by n or r in the format ends the optional
                    // state.
                    if (format.StartsWith("\\" + "n") || format.StartsWith("\\" + "r"))
                        nextOptional = false;
                    if (format.StartsWith(MMStringFormater.StringParameterBegin))
                    {
                        //Extract parameter
                        Int32 endPos = format.IndexOf(MMStringFormater.StringParameterEnd);
                        if (endPos < 0)
                        {
                            errorMessage = "Problem decoding string. Parameter end '" + MMStringFormater.StringParameterEnd + "' not found in <" + format + ">";
                            return null;
                        }
                        // The same 2-character marker rule as in FormatString gives the bare name.
                        String paramName = format.Substring(
                            MMStringFormater.StringParameterBegin.Length,
                            endPos - MMStringFormater.StringParameterEnd.Length);
                        //Strip arguments
                        IList<Object> arguments = null;
                        paramName = MMStringFormater.StripParamAndArguments(paramName, out arguments);
                        //Check for ignore 
                        if (paramName == "IGNORE")
                        {
                            //Remove parameter.
                            format = format.Remove(0, endPos + MMStringFormater.StringParameterEnd.Length);
                            if (!ProcessIgnoredText(ref format, ref formatedString, out errorMessage))
                                return null;
                        }
                        else
                            if (paramName == "OPTIONAL")
                        {
                            //Remove parameter.
                            format = format.Remove(0, endPos + MMStringFormater.StringParameterEnd.Length);
                            // Marks the following parameters optional until a literal "\n" or "\r"
                            // in the format.
                            nextOptional = true;
                        }
                        else
                        {
                            MMStringFormater formater = FindFormater(paramName);
                            if (formater != null)
                            {
                                //Try to find formater.
                                MMStringFormaterValue param = default(MMStringFormaterValue);
                                param.parameterName = paramName;
                                // The trimmer consumes its value from the front of formatedString.
                                param.parameterValue = formater.TrimValue(ref formatedString);
                                if (param.parameterValue != null)
                                {
                                    //Set formated value.
                                    parameters.Add(param);
                                    //Remove parameter.
                                    format = format.Remove(0, endPos + MMStringFormater.StringParameterEnd.Length);
                                    continue;
                                }
                                else
                                    if (nextOptional)
                                {
                                    //It is allright, as value is optionaL
                                    format = format.Remove(0, endPos + MMStringFormater.StringParameterEnd.Length);
                                    continue;
                                }
                            }
                            // A required parameter with no formatter or no match stops parsing
                            // with null and an error message.
                            if (!nextOptional)
                            {
                                if (formater != null)
                                    errorMessage = "Problem decoding string. Parameter name '" +
                                        formater.Name + "' on <" + format + ">";
                                else
                                    errorMessage = "Problem decoding string. Parameter '" + paramName + " not found.";
                                return null;
                            }
                            else
                                //Unknown optional parameter - skip it.
                                format = format.Remove(0, endPos + MMStringFormater.StringParameterEnd.Length);
                        }
                    }
                    else
                    {
                        // Each literal format character consumes one input character without
                        // checking that they are equal. A required one past the end of the input
                        // stops parsing with null and an error message.
                        if ((formatedString.Length == 0) && (!nextOptional))
                        {
                            errorMessage = "Problem decoding string. Text ended before <" + format + ">";
                            return null;
                        }
                        format = format.Remove(0, 1);
                        //format could have rn optionaL chars, not part of formatedString
                        if (formatedString.Length != 0)
                            formatedString = formatedString.Remove(0, 1);
                    }
                }
            }
            // Null for an empty format; otherwise the values in the order they were matched.
            return parameters;
        }
    }
}
