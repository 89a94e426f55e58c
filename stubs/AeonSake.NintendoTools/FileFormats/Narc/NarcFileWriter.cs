// Stand-in for AeonSake.NintendoTools.FileFormats.Narc (no registry serves it): NARC writer, written from the public format description.
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Narc;

/// <summary>Writes NARC archives (FATB, FNTB, FIMG) in the model's byte order.</summary>
public sealed class NarcFileWriter
{
    /// <summary>Writes the archive; without file names only the files of Content are written, in order.</summary>
    public void Write(NarcFile file, Stream stream)
    {
        // Folders in breadth-first order (0 is the root) with their parents; file ids follow the folder order.
        var directories = new List<(List<INarcNode> Children, int Parent)>();
        if (file.HasFileNames) directories.Add((file.Content, 0));
        for (var i = 0; i < directories.Count; ++i) directories.AddRange(directories[i].Children.OfType<NarcDirectoryNode>().Select(d => (d.Children, i)));
        var files = file.HasFileNames ? new List<byte[]>() : file.Content.OfType<NarcFileNode>().Select(f => f.Data).ToList();

        using var table = new MemoryStream();
        using (var fnt = new BinaryWriter(table, file.BigEndian))
        {
            if (!file.HasFileNames)
            {
                fnt.Write(4u);
                fnt.Write((ushort)0);
                fnt.Write((ushort)1);
            }
            var subTableOffset = directories.Count * 8;
            for (var i = 0; i < directories.Count; ++i)
            {
                fnt.Write((uint)subTableOffset);
                fnt.Write((ushort)files.Count);
                fnt.Write((ushort)(i == 0 ? directories.Count : 0xF000 | directories[i].Parent));
                files.AddRange(directories[i].Children.OfType<NarcFileNode>().Select(f => f.Data));
                subTableOffset += directories[i].Children.Sum(c => Encoding.UTF8.GetByteCount(c.Name) + (c is NarcDirectoryNode ? 3 : 1)) + 1;
            }
            var nextDirectory = 1;
            foreach (var directory in directories)
            {
                foreach (var child in directory.Children)
                {
                    var name = Encoding.UTF8.GetBytes(child.Name);
                    fnt.Write((byte)(name.Length | (child is NarcDirectoryNode ? 0x80 : 0)));
                    fnt.Write(name);
                    if (child is NarcDirectoryNode) fnt.Write((ushort)(0xF000 | nextDirectory++));
                }
                fnt.Write((byte)0);
            }
            fnt.Align(4, 0xFF);
        }

        var starts = new long[files.Count];
        var position = 0L;
        for (var i = 0; i < files.Count; ++i)
        {
            starts[i] = AlignmentHelper.Align(position, 4);
            position = starts[i] + files[i].Length;
        }
        var fatSize = 12 + files.Count * 8;
        var imageSize = 8 + AlignmentHelper.Align(position, 4);

        using var writer = new BinaryWriter(stream, file.BigEndian);
        writer.Write("NARC", Encoding.ASCII);
        writer.Write((ushort)0xFFFE);
        writer.Write((ushort)0x100);
        writer.Write((uint)(0x10 + fatSize + 8 + table.Length + imageSize));
        writer.Write((ushort)0x10);
        writer.Write((ushort)3);

        writer.Write(0x46415442u);
        writer.Write((uint)fatSize);
        writer.Write((uint)files.Count);
        for (var i = 0; i < files.Count; ++i)
        {
            writer.Write((uint)starts[i]);
            writer.Write((uint)(starts[i] + files[i].Length));
        }

        writer.Write(0x464E5442u);
        writer.Write((uint)(8 + table.Length));
        writer.Write(table.ToArray());

        writer.Write(0x46494D47u);
        writer.Write((uint)imageSize);
        var imageStart = writer.Position;
        for (var i = 0; i < files.Count; ++i)
        {
            writer.Pad((int)(imageStart + starts[i] - writer.Position), 0xFF);
            writer.Write(files[i]);
        }
        writer.Align(4, 0xFF);
    }
}
