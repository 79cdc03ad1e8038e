using System;
using System.Dynamic;
using Zenrilio.ConnectorAPI.Interfaces;
using Simple.Data;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
    }
}
