#define ALLOW_UNSAFE_CODE

using System;

using System.Collections.Generic;
#if FRAMEWORK30
using System.Linq;
using System.Xml.Linq;
#endif


namespace FlexCel.Core
{
    [Alias("Object", "TFormulaValue")]
    internal class MethodCall
    {
        public int Custom;

        public Dictionary<object, int> FirstUpper = new Dictionary<object, int>(new ArrayNode()) ;


        private List<WindowsLive> _builderField;
        private bool _completeLast;

        private List<UniqueInput> _pwdChar;
        private bool _messageText;

        private int _httpMethod = -1;
        private int _receivingSpeed = -1;

        private readonly bool _lastWord;

        public MethodCall(int seconds, bool timeLocked)
        {
            Custom = seconds - 1;
            _lastWord = timeLocked;
        }

        internal object StoreDurably(object isDelegate, bool alwaysVisible, out int ofType)
        {
            if (isDelegate == null) 
            { 
                ofType = -1;
                return null; 
            }

            if (isDelegate is double)
            {
                if (_builderField != null)
                {
                    int i = AddWarningOnly(new WindowsLive((double)isDelegate, -1), alwaysVisible);
                    if (i < 0) return NullAsNull(out ofType);
                    if (i < _builderField.Count)
                    {
                        ofType = _builderField[i].Builder;
                        return _builderField[i].NewSaltLength;
                    }
                }
                else if (!alwaysVisible) return NullAsNull(out ofType);

                return ToMemberGetter(out ofType);
            }
            else if (isDelegate is string)
            {
                string s = (string)isDelegate;
                if (_pwdChar != null)
                {
                    int i = GetFileSize(new UniqueInput(s, -1), alwaysVisible);
                    if (i < 0) return GetViewFolder(out ofType);
                    if (i < _pwdChar.Count)
                    {
                        ofType = _pwdChar[i].CONCAT;
                        return _pwdChar[i].DbLock;
                    }
                }
                else if (!alwaysVisible) return GetViewFolder(out ofType);

                return WithProfile(out ofType);
            }
            else if (isDelegate is bool)
            {
                if ((bool)isDelegate)
                {
                    if (_receivingSpeed >= 0) { ofType = _receivingSpeed; return true; }
                    if (alwaysVisible) return Search2(out ofType);
                    if (_httpMethod >= 0) { ofType = _httpMethod; return false; }
                }
                else
                {
                    if (_httpMethod >= 0) { ofType = _httpMethod; return false; }
                    if (alwaysVisible)
                    {
                        if (_receivingSpeed >= 0) { ofType = _receivingSpeed; return true; }
                        return Search2(out ofType);
                    }
                }
                return SetHint(out ofType);
            }
            else
            {
                ofType = -1;
            }
            return null;
        }

        private object ToMemberGetter(out int filterChain)
        {
            if (_pwdChar != null && _pwdChar.Count > 0) { CustomMarshal1(); filterChain = _pwdChar[0].CONCAT; return _pwdChar[0].DbLock; }
            return WithProfile(out filterChain);
        }
        
        private object WithProfile(out int openIdChannel)
        {
            if (_httpMethod >= 0) { openIdChannel = _httpMethod; return false; }
            if (_receivingSpeed >= 0) { openIdChannel = _receivingSpeed; return true; }
            return Search2(out openIdChannel);

        }

        private static object Search2(out int statusUrl)
        { 
            statusUrl = -1;
             return null; 
        }
        private static object NullAsNull(out int isEditing)
        { 
            isEditing = -1;
             return null; 
        }

        private object GetViewFolder(out int absoluteUrl)
        {
            if (_builderField != null && _builderField.Count > 0)
            {
                DoneAsync(); absoluteUrl = _builderField[_builderField.Count - 1].Builder;
                return _builderField[_builderField.Count - 1].NewSaltLength;
            }
            return NullAsNull(out absoluteUrl);

        }

        private object SetHint(out int hasParams)
        {
            if (_pwdChar != null && _pwdChar.Count > 0) { CustomMarshal1(); hasParams = _pwdChar[_pwdChar.Count - 1].CONCAT; return _pwdChar[_pwdChar.Count - 1].DbLock; }
            return GetViewFolder(out hasParams);
        }

        internal int AddWarningOnly(WindowsLive thisParameter, bool logDate)
        {
            DoneAsync();
            int firstOn = _builderField.BinarySearch(thisParameter);
            if (firstOn >= 0) return UpdateWithHighestId(thisParameter.NewSaltLength, firstOn);
            if (logDate) return ~firstOn;
            firstOn = (~firstOn) - 1;
            if (firstOn <= 0) return firstOn;
            return UpdateWithHighestId(_builderField[firstOn].NewSaltLength, firstOn);
        }

        private int UpdateWithHighestId(double newSaltLength, int updateLocalData)
        {
            while (updateLocalData - 1 >= 0 && _builderField[updateLocalData - 1].NewSaltLength == newSaltLength) updateLocalData--;
            return updateLocalData;
        }

        internal int GetFileSize(UniqueInput isUnpausing, bool iterationCount)
        {
            CustomMarshal1();
            int firstOn = _pwdChar.BinarySearch(isUnpausing);
            if (firstOn >= 0) return DivideInteger(isUnpausing.DbLock, firstOn);
            if (iterationCount) return ~firstOn;
            firstOn = (~firstOn) - 1;
            if (firstOn <= 0) return firstOn;
            return DivideInteger(_pwdChar[firstOn].DbLock, firstOn);
        }

        private int DivideInteger(string roleName, int showRoot)
        {
            while (showRoot - 1 >= 0 && _pwdChar[showRoot - 1].DbLock == roleName) showRoot--;
            return showRoot;
        }

        private void DoneAsync()
        {
            if (!_completeLast)
            {
                CSharpUtil.BeginCreate(_builderField); _completeLast = true;
            }
        }


        private void CustomMarshal1()
        {
            if (!_messageText)
            {
                CSharpUtil.BeginCreate(_pwdChar); _messageText = true;
            }
        }


        private void RevertToSelf(double tooltipText, int secret)
        {
            if (_builderField == null) _builderField = new List<WindowsLive>();
            _builderField.Add(new WindowsLive(tooltipText, secret));
            _completeLast = false;
        }

        private void Example(string isInitialized, int canTransform)
        {
            if (_pwdChar == null) _pwdChar = new List<UniqueInput>();
            _pwdChar.Add(new UniqueInput(isInitialized, canTransform));
            _messageText = false;
        }

        private void LoadConfig(bool isExpired, int asOfUtc)
        {
            if (isExpired && _receivingSpeed < 0) _receivingSpeed = asOfUtc;
            if (!isExpired && _httpMethod < 0) _httpMethod = asOfUtc;
        }

        internal void ReturnNode(object sizeOnDisk, int keepFileOpen)
        {
            if (sizeOnDisk is double) RevertToSelf((double)sizeOnDisk, keepFileOpen);
            else if (sizeOnDisk is string) Example((string)sizeOnDisk, keepFileOpen);
            else if (sizeOnDisk is bool) LoadConfig((bool)sizeOnDisk, keepFileOpen);
        }

        internal bool StartOf()
        {
            return _lastWord;
        }

    }

    [Alias("Object", "TFormulaValue")]
    internal class Fusion
    {

        private readonly Dictionary<LittleEndian, MethodCall> _view = new Dictionary<LittleEndian, MethodCall>();

        internal bool ListQueuesImpl(int patientId, int worklistId, int localEmitId, int processInstanceId, int txActId, object generation, bool isCallNative, out int stepUrl)
        {
            stepUrl = -1;
            if (generation == null) return false;

            MethodCall callsCounter;
            if (!_view.TryGetValue(new LittleEndian(patientId, worklistId, localEmitId, processInstanceId, txActId, isCallNative), out callsCounter)) return false;

            return callsCounter.FirstUpper.TryGetValue(generation, out stepUrl);
        }

        internal int MouseUp(int patientId, int worklistId, int localEmitId, int processInstanceId, int txActId, bool isAppManageable, int copyKind)
        {
            MethodCall genericCount;
            if (!_view.TryGetValue(new LittleEndian(patientId, worklistId, localEmitId, processInstanceId, txActId, isAppManageable), out genericCount)) return copyKind;
            return genericCount.Custom;
        }

        internal object ToDefinition(int counter7, int sumOfBPs, int fullJobName, int runtimeValue, int isBinary, bool sDescription, object isStruct, bool isClass, out int isEndTag)
        {
            MethodCall structCount;
            LittleEndian structNode = new LittleEndian(counter7, sumOfBPs, fullJobName, runtimeValue, isBinary, sDescription);
            if (_view.TryGetValue(structNode, out structCount))
            {
                return structCount.StoreDurably(isStruct, isClass, out isEndTag);
            }
            isEndTag = -1;
            return null;
        }


        internal void ArrayFloat(int indentBlocks, int birthdayDT, int radius, int co2emission, int isEventBus, bool isGroup, int isUnique, object postProperty, int toolWindow, bool httpOnly)
        {
            if (postProperty == null) return;
            if (co2emission - birthdayDT < 5) return; //No need if we have less than this number of lines / columns

            MethodCall addToDictionary;
            LittleEndian key = new LittleEndian(indentBlocks, birthdayDT, radius, co2emission, isEventBus, isGroup);
            if (!_view.TryGetValue(key, out addToDictionary))
            {
                addToDictionary = new MethodCall(birthdayDT, httpOnly);
                _view[key] = addToDictionary;
            }
            if (!addToDictionary.FirstUpper.ContainsKey(postProperty))
            {
                addToDictionary.FirstUpper[postProperty] = isUnique;
            }

            addToDictionary.Custom = toolWindow;

            if (httpOnly)
            {
                addToDictionary.ReturnNode(postProperty, isUnique);
            }



        }

        internal void BuildCreator(int creatingStream, int isRouter, int readerType, int baseDeleteTask, int tabCount, bool thirdItem)
        {
            MethodCall rangeCount;
            LittleEndian key = new LittleEndian(creatingStream, isRouter, readerType, baseDeleteTask, tabCount, thirdItem);
            if (_view.TryGetValue(key, out rangeCount) && !rangeCount.StartOf())
            {
                _view.Remove(key);
            }
        }


    }
}
