using System;
using Zenject;

namespace Abandoned.Cola
{
    /// <summary>
    /// Keeps every value fired through SaveValue in ColaDataBase and puts the kept one back on
    /// LoadValue.
    /// </summary>
    public class ValueManager : IInitializable, IDisposable
    {
        private readonly AbandonedSignal.SaveValue _saveValue;
        private readonly AbandonedSignal.LoadValue _loadValue;
        private readonly ColaDataBase _dataBase;

        public ValueManager(AbandonedSignal.SaveValue saveValue, AbandonedSignal.LoadValue loadValue, ColaDataBase dataBase)
        {
            _saveValue = saveValue;
            _loadValue = loadValue;
            _dataBase = dataBase;
        }

        public void Initialize()
        {
            _saveValue.Listen(Save);
            _loadValue.Listen(Load);
        }

        public void Dispose()
        {
            _saveValue.Unlisten(Save);
            _loadValue.Unlisten(Load);
        }

        private void Save(IValue value)
        {
            if (value is AbstractValue saved)
            {
                _dataBase.Values[saved.guid.Value] = saved.Value;
            }
        }

        /// <summary>
        /// A value never saved keeps its own state.
        /// </summary>
        private void Load(IValue value)
        {
            double kept;
            if (value is AbstractValue loaded && _dataBase.Values.TryGetValue(loaded.guid.Value, out kept))
            {
                loaded.Value = kept;
            }
        }
    }
}
