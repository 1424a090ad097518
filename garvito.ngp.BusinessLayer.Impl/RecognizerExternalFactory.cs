/*
 * Builds a new external recognizer unit in two steps. Reading CreateParameters makes a fresh
 * RealtimeRecognizerExternalUnit with a generated uid and wraps it in Settings for the caller to
 * edit. A later Create call then saves that same unit. Because the unit is kept in a field between
 * the two calls, CreateParameters must be read before either Create overload. When the host's
 * realtime recognizer is acquired, its face cameras are copied onto a faces-only unit as it is
 * created.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using System;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class RecognizerExternalFactory : IConfigurableFactoryMethod
    {
        /// <summary>
        /// Host that supplies uids, the admin helper and the current realtime recognizer
        /// configuration.
        /// </summary>
        private Host _host;
        /// <summary>
        /// Unit made by the last read of CreateParameters. It is null until then and is replaced on
        /// every read, so Create saves only the most recent one.
        /// </summary>
        private RealtimeRecognizerExternalUnit _unit;
        /// <summary>
        /// Название ServiceComponent'а.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Id ServiceComponent'а.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Id сервера по умолчанию к которому будет привязан сервис.
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="host"></param>
        public RecognizerExternalFactory(Host host)
        {
            _host = host;
        }

        /// <summary>
        /// Метод для создания параметров настройки ServiceComponent'а.
        /// Параметры настройки содержат данные для создания и редактирования ServiceComponent'a.
        /// </summary>
        public ISettings CreateParameters
        {
            get
            {
                // The uid has the form "<uid from CreateUid>/RecognizerExternal".
                _unit = new RealtimeRecognizerExternalUnit(
                        string.Format("{0}/RecognizerExternal", _host.CreateUid("RealtimeRecognizerExternal"))
                        , _host.AdminHelper
                        , true);
                // Binding runs before Settings wraps the unit, so the cameras are already in place
                // when the caller edits the parameters.
                bindRRCamerasToUnit();
                return new Settings(_unit);
            }
        }

        /// <summary>
        /// Метод для создания ServiceComponent'а без диалогов.
        /// После вызова CreateParameters, в соответствии с пользовательскими настройками,
        /// модифицируется ISettings, и вызывается этот метод. Он сохраняет ServiceComponent,
        /// полностью соответствующий ISettings, модифицированному пользователем.
        /// </summary>
        public void Create()
        {
            _unit.Save();
        }

        /// <summary>
        /// Метод для создания ServiceComponent'а без диалогов. Если имя не задано,
        /// сначала вызывается callback с параметрами создания, затем вызывается Save().
        /// </summary>
        public void Create(ComponentCreationParameters callback)
        {
            // The callback is invoked only when no display name is set yet; the unit is saved in
            // either case.
            if (String.IsNullOrEmpty(_unit.DisplayName))
            {
                callback(new ComponentCreationParametersImpl(_unit, typeof(IRecognizerExternal)));
            }
            Create();
        }

        /// <summary>
        /// Дополнительые параметры создания компонента.
        /// </summary>
        public UnitCreationFlags CreationFlags
        {
            get
            {
                return UnitCreationFlags.CanBindServerAfterCreation;
            }
        }

        /// <summary>
        /// Изначальная привязка камер RR к созданому юниту,
        /// в зависимости от конфигурации Host-a.
        /// </summary>
        private void bindRRCamerasToUnit()
        {
            // Cameras are copied only when the host has a realtime recognizer whose unit is
            // acquired; otherwise the new unit starts with no cameras.
            if(_unit != null && _host.RealtimeRecognizer != null && _host.RealtimeRecognizer.Unit.IsAcquired)
            {
                // Only a faces-only recognizer takes cameras, and only from the FaceCameras list;
                // other recognizer types get none here.
                if(_unit.RecognizerType == NGPConfiguration.RecognizerExternalType.FacesOnly)
                {
                    foreach(string cameraId in _host.RealtimeRecognizer.Unit.Value.FaceCameras)
                    {
                        _unit.AddCamera(cameraId);
                    }
                } 
            }     
        }
    }
}
