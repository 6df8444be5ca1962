/*
 * Packs byte arrays into in-memory ZIP archives, reads the single entry back out of an archive
 * stream, and decodes bytes to text. Each archive is built on a MemoryStream, and ToArray is
 * called only after the ZipArchive has been disposed, once the archive is complete. The list
 * overload also ensures that entry names are unique within one archive.
 */
using Briravan.ELedger.Desktop.Application.Common.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// StreamReader's default encoding is UTF-8 with byte-order-mark detection. The decoded
        /// text is then passed through CleanXml before it is returned.
        /// </summary>
        public static string ToUTF8Content(this byte[] input)
        {
            using MemoryStream memoryStream = new(input);
            using StreamReader streamReader = new(memoryStream);

            return streamReader.ReadToEnd().CleanXml();
        }

        public static byte[] CompressFile(this byte[] content, string entryName)
        {
            using MemoryStream compressedFileStream = new();
            // The ZipArchive is scoped to this inner block so it is disposed, and the archive
            // finished, before ToArray reads the stream.
            using (ZipArchive zipArchive = new(compressedFileStream, ZipArchiveMode.Create))
            {
                ZipArchiveEntry zipArchiveEntry = zipArchive.CreateEntry(entryName);

                // The writer is disposed before the archive is, which closes the entry stream
                // first.
                using (BinaryWriter writer = new(zipArchiveEntry.Open()))
                {
                    writer.Write(content);
                }
            }

            return compressedFileStream.ToArray();
        }

        /// <summary>
        /// Tüm dosyaları Zip dosyası içinde paketler.
        /// <param name="entryFiles">İçinde içerik ve dosya adı olan ZipInfo listesi</param>
        /// <param name="renameAlReadyExistFiles">Zip nin içinde aynı isimden dosya var ise yeni dosyanın ismini değiştirir.</param>
        /// </summary>
        public static byte[] CompressFile(this List<ZipInfo> entryFiles, bool renameAlReadyExistFiles = true)
        {
            using MemoryStream compressedFileStream = new();
            // This list records every name already used in this archive, so collisions are
            // detected per call only.
            var entryNames = new List<string>();
            using (ZipArchive zipArchive = new(compressedFileStream, ZipArchiveMode.Create))
            {
                foreach (ZipInfo entryFile in entryFiles)
                {
                    var number = 0;
                    var originalTitle = entryFile.EntryName;
                    // A name is accepted when it is unused or when renaming is allowed. A
                    // duplicate name with renameAlReadyExistFiles set to false throws, and any
                    // entries already written in this call are discarded with the archive.
                    if (!entryNames.Any(x => x == originalTitle) || renameAlReadyExistFiles)
                    {
                        // Suffixes are tried in increasing order until a free name is found. For
                        // example, three "a.xml" inputs become "a.xml", "a (1).xml" and "a
                        // (2).xml".
                        while (entryNames.Any(x => x == originalTitle))
                        {
                            number++;
                            originalTitle = Path.GetFileNameWithoutExtension(entryFile.EntryName) + " (" + number + ")" + Path.GetExtension(entryFile.EntryName);
                        }
                        // The chosen name is written back to the caller's ZipInfo object, so after
                        // the call the input list shows the names actually used.
                        if (number != 0)
                            entryFile.EntryName = Path.GetFileNameWithoutExtension(entryFile.EntryName) + " (" + number + ")" + Path.GetExtension(entryFile.EntryName);
                        entryNames.Add(entryFile.EntryName);
                    }
                    else
                        throw new Exception("Aynı dosya isimleri bir ZIP içerisinde olamaz");

                    ZipArchiveEntry zipArchiveEntry = zipArchive.CreateEntry(entryFile.EntryName);

                    using BinaryWriter writer = new(zipArchiveEntry.Open());
                    // The writer is a using declaration, so it is disposed at the end of each loop
                    // iteration, closing that entry before the next one is created.
                    writer.Write(entryFile.ByteArray);
                }
            }

            return compressedFileStream.ToArray();
        }

        public static byte[] ReadSingleFileFromZip(this Stream zipContent)
        {
            using ZipArchive zipArchive = new(zipContent, ZipArchiveMode.Read);

            // Single throws if the archive has zero entries or more than one.
            var entry = zipArchive.Entries.Single();

            using MemoryStream zipContentAsMemoryStream = new();
            using (var stream = entry.Open())
            {
                stream.CopyTo(zipContentAsMemoryStream);
            }

            zipContentAsMemoryStream.Position = 0;
            return zipContentAsMemoryStream.ToArray();
        }
    }
}
