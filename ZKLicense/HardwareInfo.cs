using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace ZKLicense
{
    /// <summary>
    /// Identifies this machine for a licence.
    /// </summary>
    public static class HardwareInfo
    {
        /// <summary>
        /// An id of this machine's hardware (machine name, processor count and the physical
        /// addresses of its network cards) mixed with the product name, so each product on the
        /// same machine gets its own id.
        /// </summary>
        public static string GenerateUID(string appName)
        {
            string macs = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => !string.IsNullOrEmpty(m))
                .OrderBy(m => m));
            string hardware = appName + "|" + Environment.MachineName + "|" + Environment.ProcessorCount + "|" + macs;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(hardware));
                string hex = BitConverter.ToString(hash, 0, 16).Replace("-", string.Empty);
                return string.Join("-", Enumerable.Range(0, 4).Select(i => hex.Substring(i * 8, 8)));
            }
        }
    }
}
