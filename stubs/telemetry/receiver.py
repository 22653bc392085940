#!/usr/bin/env python3
"""Stand-in for the maker's telemetry server (EnttTelemetry posts its pings to http://<host>/entt).

Records each ping it gets, one JSON line per ping (path, body and its form fields decoded), into
the file given (default: pings.jsonl) and prints it, and answers 200 OK. Run as:
    python3 stubs/telemetry/receiver.py [port] [file]
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qsl

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 80
FILE = sys.argv[2] if len(sys.argv) > 2 else "pings.jsonl"


class Receiver(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("ascii", "replace")
        # The body as sent, and its fields decoded ("Comment=" and "ping" alone both give "").
        ping = {"host": self.headers.get("Host"), "path": self.path, "body": body,
                "fields": parse_qsl(body, keep_blank_values=True)}
        line = json.dumps(ping)
        with open(FILE, "a") as f:
            f.write(line + "\n")
        print(line, flush=True)
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()


HTTPServer(("", PORT), Receiver).serve_forever()
