/*
 * Holds a customization id, Guid.Empty until something assigns one.
 */
using System;

namespace Common.Client.Models
{
    public class BlobInfos
    {
        public Guid CustomizationId { get; set; } = Guid.Empty;
    }
}
