/*
 * Declares links between an entity and characteristics, both identified by Guid. Callers can add,
 * test or remove one link, remove all of an entity's links, or sync the whole set from
 * Characteristic objects or from ids. GetByEntityId reads the link records back as typed entries.
 */
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base.Generic
{
    public interface IGenericCharacteristicDao<T> : IBaseDao where T : IEntityCharacteristic
    {
        void AddCharacteristic(Guid entityId, Guid characteristicId);

        bool HasCharacteristic(Guid entityId, Guid characteristicId);

        void RemoveCharacteristic(Guid entityId, Guid characteristicId);

        void RemoveAllCharacteristics(Guid entityId);

        void SyncCharacteristics(Guid entityId, List<Characteristic> characteristics);

        void SyncCharacteristics(Guid entityId, List<Guid> characteristicsIds);

        List<T> GetByEntityId(Guid entityId);
    }
}
