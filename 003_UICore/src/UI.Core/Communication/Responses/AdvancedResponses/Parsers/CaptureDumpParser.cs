/*
 * Builds a FileDumpStructure from a batch of dump listing frames. Every frame is checked up front,
 * then reduced to its item type and name. The first item must be the folder, which names the
 * structure, and the file names that follow are added to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teltonika.Functional;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Dump folder listing, one item a frame: [type: byte (folder, file)][size: uint32][name ASCII]; the folder comes first
    /// </summary>
    internal sealed class CaptureDumpParser
    {
        private readonly List<AdvancedResponse> _responses;

        public CaptureDumpParser(List<AdvancedResponse> responses)
        {
            _responses = responses;
        }

        public Result<FileDumpStructure> GetValue()
        {
            // Five bytes is the type byte plus the 4 size bytes. A null or empty batch also fails.
            if (_responses == null || _responses.Count == 0 || _responses.Any(x => !x.IsValid || x.PayloadLength < 5))
            {
                return Result.Fail<FileDumpStructure>("Invalid dump files structure");
            }

            // The size field is skipped. Only the type and the name, from byte 5 onward, are used.
            var items = _responses.Select(x => new
            {
                Type = (FolderItemType)x.Payload[0],
                Name = Encoding.ASCII.GetString(x.Payload, 5, x.PayloadLength - 5)
            }).ToList();

            if (items[0].Type != FolderItemType.Folder)
            {
                return Result.Fail<FileDumpStructure>("Dump files structure has no root directory");
            }

            var structure = new FileDumpStructure(items[0].Name);
            // Later folder entries are dropped, and only file items are kept, in their frame
            // order.
            structure.FileNames.AddRange(items.Skip(1).Where(x => x.Type == FolderItemType.File).Select(x => x.Name));

            return Result.Ok(structure);
        }
    }
}
