/*
 * Joins local and remote endpoint settings with cloning into one UDP settings contract.
 */
using System;

namespace ComDriver
{
    public interface ILanPortUdpSettings : ILocalEndPoint, IRemoteEndPoint, ICloneable
    {
    }
}
