/*
 * Small data classes for a manufacturer and model pair, with or without a value, plus a comparer
 * that treats two Row objects as equal when both strings match exactly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Collections.Generic;
using Dropbox.Api;
using WebDav;
using Microsoft.Win32;
using YandexDisk.Client.Http;
using YandexDisk.Client.Clients;

namespace ZenvaVan
{
    public class Parameter
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Value { get; set; }
        public string ParameterForeign { get; set; }
    }

    public class Row
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
    }

    public class RowComparer : System.Collections.Generic.IEqualityComparer<Row>
    {
        public bool Equals(Row x, Row y)
        {
            return x.Manufacturer.Equals(y.Manufacturer) && x.Model.Equals(y.Model);
        }

        /// <summary>
        /// XOR of both string hashes, consistent with Equals; a null Manufacturer or Model throws
        /// in either method.
        /// </summary>
        public int GetHashCode(Row x)
        {
            return x.Manufacturer.GetHashCode() ^ x.Model.GetHashCode();
        }
    }
}
