# Stand-in for RenraDex's server server.example, which is not rebuilt. It serves the folder named
# on its command line on 127.0.0.1:
# - FTP on port 21: UPDATE_USER / UPDATE_PASSWORD may read there, MESSAGE_USER / MESSAGE_PASSWORD
#   may read and write;
# - HTTP on port 80: /cgi-bin/anymessages.exw answers the text of announcement.txt in the folder,
#   or "none" where there is none; /cgi-bin/errorlog.exw adds each report's program, version and
#   description as a line to errorlog.txt in the folder.
# Run: /usr/bin/python3 stubs/server.py FOLDER (Debian's python3-pyftpdlib; ports 21 and 80 need root)
import logging
import os
import sys
import threading
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

folder = os.path.abspath(sys.argv[1])


class Cgi(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path == "/cgi-bin/anymessages.exw":
            path = os.path.join(folder, "announcement.txt")
            body = open(path).read() if os.path.exists(path) else "none"
        elif url.path == "/cgi-bin/errorlog.exw":
            query = parse_qs(url.query)
            with open(os.path.join(folder, "errorlog.txt"), "a") as log:
                log.write(" ".join(query.get(key, [""])[0] for key in ("program", "version", "desc")) + "\n")
            body = "ok"
        else:
            self.send_error(404)
            return
        data = body.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


logging.basicConfig(level=logging.WARNING)
authorizer = DummyAuthorizer()
authorizer.add_user("UPDATE_USER", "UPDATE_PASSWORD", folder, perm="elr")
authorizer.add_user("MESSAGE_USER", "MESSAGE_PASSWORD", folder, perm="elradfmw")
FTPHandler.authorizer = authorizer
ftp = FTPServer(("127.0.0.1", 21), FTPHandler)
http = HTTPServer(("127.0.0.1", 80), Cgi)
threading.Thread(target=http.serve_forever, daemon=True).start()
ftp.serve_forever()
