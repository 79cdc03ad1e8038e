using System;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;

namespace Torrorex.WelnoTec.Sfera
{
    /// <summary>
    /// Dostęp do obiektów COM programu GT. Tylko deklaracje, bez których projekt się nie kompiluje;
    /// połączenie z programem GT jeszcze nie jest napisane, więc sesji nie ma (GetSfera zwraca null,
    /// a wywołujący pomijają wtedy pracę z programem GT).
    /// </summary>
    public class SferaAccess : IDisposable
    {
        public SferaAccess(ServiceArgsDtoAPI serviceArgs)
        {
        }

        public object GetSfera()
        {
            return null;
        }

        public KontrahenciManager GetCustomers()
        {
            throw new NotImplementedException();
        }

        public void ReloadCustomers()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
