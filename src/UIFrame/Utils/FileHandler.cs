using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.CompilerServices;

//文件相关处理
namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 文件相关处理
    /// </summary>
    public static class FileHandler
    {
       /// <summary>
       /// 下载文件
       /// </summary>
       /// <param name="url"></param>
       /// <param name="_directory"></param>
       /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string DownloadFile(string url, string _directory)
        {
            #region 下载
            // A null directory saves into the current working directory. The target file is
            // created, or truncated, once the response has arrived.
            string _path = _directory == null ? "" : _directory;
            string fileName = Path.Combine(_path, CreateFileName(url));//获取文件名称
            if (_path.Length > 0 && !System.IO.Directory.Exists(_path))
                System.IO.Directory.CreateDirectory(_path);//创建文件夹

            HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(url);//创建一个http请求
            myRequest.Method = "GET";
            // 10 seconds, given in milliseconds. It applies to GetResponse; reads of the response
            // use ReadWriteTimeout instead.
            myRequest.Timeout = 10 * 1000;
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();
                FileStream fs = new FileStream(fileName, FileMode.Create);
                // GetResponse throws WebException for error statuses. Any other non-200 status
                // returns the path of an empty file.
                if (myResponse.StatusCode == HttpStatusCode.OK)
                {
                    Stream ns = myResponse.GetResponseStream();
                    byte[] nbytes = new byte[512];
                    int nReadSize = 0;
                    nReadSize = ns.Read(nbytes, 0, 512);

                    //写入文件中
                    while (nReadSize > 0)
                    {
                        fs.Write(nbytes, 0, nReadSize);
                        nReadSize = ns.Read(nbytes, 0, 512);
                    }

                    ns.Close();
                }
                fs.Close();//关闭文件对象
             return fileName;
            #endregion

        }
        /// <summary>
        /// 根据url生成文件名称
        /// </summary>
        /// <param name="url"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string CreateFileName(string url) {
          // The query and fragment are not part of the name.
          url = url.Split('?', '#')[0];
          return   url.Substring(url.LastIndexOf("/") + 1);
      }
    }
   

}
