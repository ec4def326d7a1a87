/*
 * Supplies the tweak list from one of two sources chosen at construction: semicolon-separated
 * lines parsed by RegistryTweakSerializer, or a JSON array deserialized with Newtonsoft.Json. It
 * also filters a list by category. Every failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DoNotSpy11.Model;
using DoNotSpy11.Service;
using Newtonsoft.Json;

namespace DoNotSpy11.Repository
{
    class RegistryTweakRepository
    {
        private readonly RegistryTweakSerializer _serializer;
        private readonly int _os;
        private readonly string[] _dataArray;
        private readonly string _dataJson;
        private readonly bool _useJson;
        /// <summary>
        /// Only the source that matches useJson is ever read; the other argument is kept but not
        /// used.
        /// </summary>
        public RegistryTweakRepository(int os, bool useJson, string[] dataArray, string dataJson)
        {
            _serializer = new RegistryTweakSerializer();
            _dataArray = dataArray;
            _dataJson = dataJson;
            _useJson = useJson;
            _os = os;
        }
        public List<RegistryTweak> GetRegistryTweaksWithCategory(List<RegistryTweak> registryTweaks, Category category)
        {
            try
            {
                // Returns a new list, so adding to or removing from the result leaves the input
                // list as it was. No match gives an empty list.
                var resultList = new List<RegistryTweak>();
                resultList.AddRange(registryTweaks.Where(r => r.Category == category));
                return resultList;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }

        }
        public List<RegistryTweak> GetRegistryTweaks()
        {

            try
            {
                if (!_useJson)
                {
                    return _serializer.LoadArrayToRegistryTweaks(_dataArray, _os);
                }

                return JsonConvert.DeserializeObject<List<RegistryTweak>>(_dataJson);
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }
    }
}
