/*
 * Client of the web service's upload path: sends a file's bytes with the folder and the file name
 * that it is stored under on the server.
 */
using System.Net.Http;

namespace SOLDETRO;

public class WBSvc
{
    public async Task<bool> upFileAsync(byte[] data, string folder, string filename)
    {
        using var client = new HttpClient();
        using var content = new MultipartFormDataContent
        {
            { new StringContent(folder), "folder" },
            { new StringContent(filename), "filename" },
            { new ByteArrayContent(data), "file", filename }
        };
        using var response = await client.PostAsync(Tools.ServerUrl + "upload", content);
        return response.IsSuccessStatusCode;
    }
}
