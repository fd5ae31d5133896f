using System;
using System.Collections.Generic;
using Configuration.Generator.Spec;
using Teltonika.Functional;

namespace Configuration.Generator.Shared.Services
{
    public interface IExtensionsService
    {
        Guid UserId { get; }
        Dictionary<int, Key> Keys { get; }
        void RefreshKeys();
        Result<Guid> RegisterUser();
        Result<Guid> GetUserId();
        bool RegisterKey(Key newKey);
        bool RemoveKey(Key key);
        IKey CanUse(int specId);
    }
}
