#!/usr/bin/env python3
"""Stand-in for the maker's plain-http download host (dl1.lannorel-coding.com), which can't be
had here. A small HTTP proxy on 127.0.0.1 that the program reaches through http_proxy. It serves
files of that host from a folder (default: web/ beside this script): the update files under
/DoNotSpy11/ and the nag screen's answers, screen.php?request=NAME giving the file screen/NAME.
CONNECT (https) is refused and every other address gets 404. Each request is printed.
Usage: webstub.py PORT [FOLDER]"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HOST = "dl1.lannorel-coding.com"
ROOT = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), "web"))


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        print(fmt % args, flush=True)

    def do_CONNECT(self):
        self.send_error(502, "https is not served by the stand-in")

    def do_HEAD(self):
        self.answer(False)

    def do_GET(self):
        self.answer(True)

    def answer(self, with_body):
        url = urlsplit(self.path)
        path = url.path
        if path == "/screen/screen.php" and url.query:
            path = "/screen/" + parse_qs(url.query).get("request", [""])[0]
        file = os.path.normpath(os.path.join(ROOT, path.lstrip("/")))
        if url.hostname != HOST or not file.startswith(ROOT + os.sep) or not (os.path.isfile(file) or path == "/screen/screen.php"):
            self.send_error(404)
            return
        body = open(file, "rb").read() if os.path.isfile(file) else b""
        self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if with_body:
            self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
