/*
 * Event data that carries a single Transaction, fixed at construction and exposed only through a
 * read-only property.
 */
using System;

namespace Xt.Protocols.Modbus
{
    public class TransactionEventArgs : EventArgs
    {
        private Transaction _transaction;

        public Transaction Transaction
        {
            get { return _transaction; }
        }

        public TransactionEventArgs(Transaction transaction)
        {
            _transaction = transaction;
        }
    }
}
